{
	run: function (x) { return Calc.Floor(x * 2.5); }
}
