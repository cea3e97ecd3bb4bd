// Base script of the DonkeyVM, run first: the LINQ-style helpers of the scripts.
// No script shipped with the engine needs one, so it defines nothing.
