/*
 * Runs a flow as a stack of FlowItems whose widgets are added to and removed from an
 * IWidgetManager. Create finds the generated flow type by reflection and calls its static
 * Initialize to populate the state. Action then moves through the flow by pushing views, by
 * popping on back or return, or by running a callback that ends the flow. Before the top item is
 * left, its widget may veto through StateViewChange. Whatever item ends up on top after a push or
 * pop is notified through StateViewEnter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Brivizo;

namespace Brivizo.Gui.FlowLang {
  
  public class FlowState {

    /// <summary>
    /// Shared by all FlowStates. Once a scan in Create finds a flow type, its assembly is stored
    /// here and later calls look types up directly in it.
    /// </summary>
    public static Assembly Assembly { get; set; }

    public static FlowState Create(IWidgetManager gui, object context, string flowName) {
      Type type = null;
      var assembly = Assembly;
      if (assembly == null) {
        // Find the first assembly in the app domain that has a type FlowLang.Generated.<flowName>
        foreach (var asm in Platform.GetAssemblies()) {
          Type[] types;
          try {
            types = asm.GetTypes();
          } catch (ReflectionTypeLoadException ex) {
            // Types that failed to load come back as null entries; the remaining types are still
            // searched.
            types = ex.Types.Where(t => t != null).ToArray();
          }
          type = types.Where(t => t.FullName.StartsWith("FlowLang.Generated") && t.Name == flowName).FirstOrDefault();
          if (type != null) {
            Assembly = asm;
            break;
          }
        }
      } else {
        type = assembly.GetType("FlowLang.Generated." + flowName);
      }
      if (type == null) {
        throw new TypeReflectionException("Couldn't create FlowState for flow '" + flowName + "': type " + flowName + " not found");
      }
      var ret = new FlowState(gui, context);
      try {
        // Initialize is looked up by name, called as a static method, and receives the new state
        // and the context.
        type.GetMethod("Initialize").Invoke(null, new object[] { ret, context });
      } catch (Exception ex) {
        throw new TypeReflectionException("Couldn't create FlowState for flow '" + flowName + "': " + ex.Message, ex);
      }
      return ret;
    }

    List<FlowItem> stack;
    object context;
    IWidgetManager gui;
    JsonValue globalState;

    public FlowState(IWidgetManager gui, object context) {
      this.gui = gui;
      this.context = context;
      this.stack = new List<FlowItem>();
    }

    public void Action(string name) {
      if (this.Current == null) {
        throw new InvalidOperationException("Cannot perform action '" + name + "' on FlowState: stack is empty");
      }
      // Compared case-insensitively, so Back or RETURN also pops instead of looking up an action.
      if (name.ToLowerInvariant() == "back" || name.ToLowerInvariant() == "return") {
        var popped = Pop();
        return;
      }
      var act = this.Current.GetAction(name);

      switch (act.Type) {
        case FlowActionType.View:
        case FlowActionType.Dialog:
          var view = act.CreateView(this, this.context);
          Push(view);
          break;
        case FlowActionType.Func:
          // The callback, and the clearing of the whole stack and global state, happen only if the
          // current widget does not veto leaving it.
          if (InvokeOnViewChange(this.Current)) {
            act.Func(this, this.context);
            this.Clear();
          }
          break;
        default:
          throw new NotImplementedException("Unknown FlowAction action type '" + act.Type.GetName<FlowActionType>() + "'");
      }
    }

    public void Clear() {
      var prev = this.Current;
      for (int i = 0; i < this.stack.Count; i += 1) {
        gui.RemoveChild(stack[i].Widget);
      }
      stack.Clear();
      Global.Clear();
    }


    void RemovePrevious() {
      // Remove the item that existed prior to the most recently added item (if any)
      if (this.Count > 1) {
        gui.RemoveChild(this[this.stack.Count - 2].Widget);
      }
    }

    /// <summary>
    /// A dialog on top is closed first, which needs its own approval, and then the item now on top
    /// must also approve. Only a non-dialog push removes the widget beneath, so dialogs show over
    /// the previous view.
    /// </summary>
    public void Push(FlowItem item) {
      if (this.Current != null && this.Current.IsDialog) {
        // CurrentItem is a dialog, but this is a new view -- close the previous dialog before pushing a new item
        if (!InvokeOnViewChange(this.Current)) {
          return;
        }
        Pop();
      }

      if (!InvokeOnViewChange(this.Current)) {
        return;
      }

      stack.Add(item);
      gui.AddChild(item.Widget);
      if (!item.IsDialog) {
        // if the item we just added isn't a dialog, remove the item that previously was on top of the stack (if any)
        this.RemovePrevious();
      }

      // Fire the onviewenter event
      if (this.Current != null) {
        InvokeOnViewEnter(this.Current);
      }
    }

    /// <summary>
    /// Returns the item that was on top, even when its widget vetoed and it stayed on the stack.
    /// Removing a non-dialog re-adds the widget beneath, which Push had removed. StateViewEnter
    /// fires on whatever is on top afterwards.
    /// </summary>
    public FlowItem Pop() {
      var prev = this.Current;

      if (prev != null && InvokeOnViewChange(prev)) {
        bool wasDialog = this.Current.IsDialog;
        gui.RemoveChild(this.Current.Widget);
        stack.RemoveAt(stack.Count-1);
        if (!wasDialog && this.Count > 0) {
          gui.AddChild(this.Current.Widget);
        }
      }

      // Fire the onviewenter event
      if (this.Current != null) {
        InvokeOnViewEnter(this.Current);
      }

      return prev;
    }

    /// <summary>
    /// Items without a widget, such as the start item, never veto.
    /// </summary>
    private bool InvokeOnViewChange(FlowItem item) {
      if (item != null && item.Widget != null) {
        var e = new FlowEvent();
        item.Widget.StateViewChange(e);
        return !e.PreventDefault;
      }
      return true;
    }

    private void InvokeOnViewEnter(FlowItem item) {
      if (item != null && item.Widget != null) {
        var e = new FlowEvent();
        item.Widget.StateViewEnter(e);
      }
    }

    public T Attribute<T>(string name) {
      return Attr<T>(name);
    }
    public T Attr<T>(string name) {
      if (this.Current == null) {
        return default(T);
      }
      return this.Current.Attr<T>(name);
    }

    public FlowItem  Current  { get { return stack.Count <= 0 ? null : stack[stack.Count - 1]; } }
    public FlowItem  Previous { get { return stack.Count <= 1 ? null : stack[stack.Count - 2]; } }
    public int       Count    { get { return stack.Count; } }

    /// <summary>
    /// Negative indexes count from the top: with three items, -1 is index 2 and -3 is index 0,
    /// while 3 or -4 throws.
    /// </summary>
    public FlowItem this[int index] {
      get {
        if (index >= this.stack.Count || index < -(this.stack.Count)) {
          throw new ArgumentOutOfRangeException("FlowState index out of range");
        }
        if (index >= 0) {
          return this.stack[index];
        }
        return this.stack[this.stack.Count + index];
      }
    }

    public JsonValue this[string attributeName] {
      get {
        if (this.Current == null) {
          return JsonValue.Null;
        }
        return this.Current[attributeName];
      }
    }

    /// <summary>
    /// Created as an empty dictionary on first use and cleared by Clear together with the stack.
    /// </summary>
    public JsonValue Global {
      get {
        if (this.globalState != null) {
          return this.globalState;
        }
        this.globalState = JsonValue.Dict;
        return this.globalState;
      }
    }
  }

}
