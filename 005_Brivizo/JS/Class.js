// Base script of the DonkeyVM, run after linq.js: the class helpers of the scripts.
// No script shipped with the engine needs one, so it defines nothing.
