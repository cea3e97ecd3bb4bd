// Base script of the DonkeyVM, run last. DonkeyGlobal imports modules through External.import
// (a module file is one expression, whose value is the module), keeps each with the MD5 of its
// source, and reloads the ones whose source has changed. importScript is what
// DonkeyEngine.Import calls.
var DonkeyGlobal = (function () {
	var modules = {};

	function load(file) {
		var result = External.import(file);
		if (result[0] === false)
			throw new Error("Could not import " + file + ": " + result[1]);
		return { value: result[0](), md5: result[1] };
	}

	return {
		// The value of the module, evaluated once and kept; unsafeImport evaluates it anew and
		// keeps nothing.
		importScript: function (file, unsafeImport) {
			if (unsafeImport)
				return load(file).value;
			if (!modules.hasOwnProperty(file))
				modules[file] = load(file);
			return modules[file].value;
		},

		// Evaluates again each kept module whose source has changed; later imports get its new
		// value.
		reloadModules: function () {
			for (var file in modules) {
				var hash = External.md5Hash(file);
				if (hash[0] !== false && hash[1] !== modules[file].md5)
					modules[file] = load(file);
			}
		}
	};
})();

function importScript(file, unsafeImport) {
	return DonkeyGlobal.importScript(file, unsafeImport);
}
