namespace Brivizo.Gui.FlowLang {
  /// <summary>
  /// What a FlowAction does: show a view in place of the current one, show a dialog over it, or
  /// run a function.
  /// </summary>
  public enum FlowActionType {
    View,
    Dialog,
    Func
  }
}
