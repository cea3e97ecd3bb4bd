namespace Brivizo.Gui.FlowLang {
  /// <summary>
  /// Given to a view's widget when the flow leaves or enters it; setting PreventDefault on leaving
  /// keeps the view.
  /// </summary>
  public class FlowEvent {
    public bool PreventDefault { get; set; }
  }
}
