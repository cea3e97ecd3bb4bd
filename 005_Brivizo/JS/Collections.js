// Base script of the DonkeyVM, run after Class.js: the collection types of the scripts.
// No script shipped with the engine needs one, so it defines nothing.
