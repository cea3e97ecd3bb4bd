/*
 * Describes one step a flow can take: either instantiating a FlowItem view, plain or as a dialog,
 * or running a callback. FlowState.Action reads Type to choose the path, then calls CreateView for
 * views or Func for callbacks.
 */
using System;
using Brivizo;

namespace Brivizo.Gui.FlowLang {
  public class FlowAction {

    public readonly Type View; // FlowItem view to create when performing this action in a FlowState
    public readonly Action<FlowState, object> Func; // func to invoke when performing this action in a FlowState
    public readonly FlowItem Dialog;
    public readonly FlowActionType Type;
    public readonly Action<FlowItem, FlowState, object> AttrFunc;

    /// <summary>
    /// Type becomes Dialog or View according to isDialog; attrFunc, when given, runs on every view
    /// this action creates.
    /// </summary>
    public FlowAction(Type view, bool isDialog, Action<FlowItem, FlowState, object> attrFunc = null) {
      if (view == null) {
        throw new ArgumentNullException("view");
      }
      this.View = view;
      this.Type = isDialog ? FlowActionType.Dialog : FlowActionType.View;
      this.AttrFunc = attrFunc;
    }

    public FlowAction(Action<FlowState, object> func) {
      if (func == null) {
        throw new ArgumentNullException("func");
      }
      this.Func = func;
      this.Type = FlowActionType.Func;
    }


    /// <summary>
    /// Builds the view with View's parameterless constructor, marks it as a dialog when needed and
    /// binds its widget to state. AttrFunc runs last, after those settings are in place.
    /// </summary>
    public FlowItem CreateView(FlowState state, object context) {
      if (this.Type != FlowActionType.View && this.Type != FlowActionType.Dialog) {
        throw new InvalidOperationException("Can't create FlowItem view for FlowAction of type '" + this.Type.GetName<FlowActionType>() + "'");
      }
      FlowItem view = null;
      try {
        view = Activator.CreateInstance(this.View) as FlowItem;
      } catch (Exception ex) {
        throw new TypeReflectionException("Can't create FlowItem view for FlowAction: " + ex.Message, ex);
      }
      // The as-cast yields null for a type that constructs but is not a FlowItem, which is
      // reported here.
      if (view == null) {
        throw new TypeReflectionException("Can't create FlowItem view for FlowAction: Type " + this.View.FullName + " was not a FlowItem");
      }

      if (this.Type == FlowActionType.Dialog) {
        view.IsDialog = true;
      }

      view.Widget.State = state;

      if (this.AttrFunc != null) {
        this.AttrFunc(view, state, context);
      }

      return view;
    }
  }

}
