/*
 * Checks that a script engine keeps variables from Execute for a later Evaluate, and that Close
 * raises OnClose with the engine itself and sets Closed.
 */
using DonkeyScript;
using Xunit;

namespace Brivizo.Tests.DonkeyScriptTests
{
	public class DonkeyEngineTests
	{
		class Engine : DonkeyEngine { }

		[Fact]
		public void EvaluatesScriptAndClosesOnce()
		{
			var engine = new Engine();
			DonkeyEngine closed = null;
			engine.OnClose += e => closed = e;
			engine.Execute("var x = 20;");
			// Evaluate returns a script value, so it is converted before the comparison: 20 × 2 +
			// 2 = 42.
			Assert.Equal(42, System.Convert.ToInt32(engine.Evaluate("x * 2 + 2")));
			engine.Close();
			Assert.Same(engine, closed);
			Assert.True(engine.Closed);
		}
	}
}
