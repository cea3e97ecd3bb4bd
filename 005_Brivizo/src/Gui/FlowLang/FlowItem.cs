/*
 * Represents one node of a flow: a name, an optional widget, the named actions reachable from it
 * and a bag of attributes. Attr reads an attribute as a requested type. When the stored value has
 * another type it converts through TypeHelper, and it remembers, per thread, which source and
 * target type pairs have converted before. The string indexer exposes the same attributes as
 * JsonValue.
 */
using System;
using System.Collections.Generic;
using Brivizo;

namespace Brivizo.Gui.FlowLang {
  public class FlowItem {

    public readonly string Name;
    public readonly Dictionary<string, FlowAction> Actions; // Actions may be performed while FlowItem is in the FlowState stack, defined in the FlowItem's AFTER clause
    public readonly IWidget Widget; // associated widget, null if this is the (Start) FlowItem
    public readonly Dictionary<string, object> Attributes;

    /// <summary>
    /// ThreadStatic gives each thread its own cache. The canCast property creates it lazily because
    /// a field initializer would run on one thread only.
    /// </summary>
    [ThreadStatic]
    private static Dictionary<CastTypes, bool> _canCast;
    
    public FlowItem(string name, IWidget widget) {
      this.Name = name;
      this.Widget = widget;
      this.Actions = new Dictionary<string, FlowAction>();
      this.Attributes = new Dictionary<string, object>();
    }

    /// <summary>
    /// A null actions dictionary is replaced with an empty one; a non-null one is stored as passed.
    /// </summary>
    public FlowItem(string name, IWidget widget, Dictionary<string, FlowAction> actions) {
      this.Name = name;
      this.Widget = widget;
      this.Actions = actions ?? new Dictionary<string, FlowAction>();
      this.Attributes = new Dictionary<string, object>();
    }


    /// <summary>
    /// Unlike Attr, a missing name is an error here rather than a default.
    /// </summary>
    public FlowAction GetAction(string action) {
      FlowAction flowAction;
      if (!this.Actions.TryGetValue(action, out flowAction)) {
        throw new KeyNotFoundException("Action '" + action + "' not found in FlowItem '" + Name + "'");
      }
      return flowAction;
    }

    public T Attribute<T>(string name) {
      return this.Attr<T>(name);
    }
    /// <summary>
    /// Missing and null values both give default(T), so Attr&lt;int&gt; on an absent name returns
    /// 0. A value already of type T is returned by a plain cast. Anything else goes to
    /// TypeHelper.Convert, and a conversion that throws also yields default(T).
    /// </summary>
    public T Attr<T>(string name) {
      object value;
      if (!Attributes.TryGetValue(name, out value)) {
        return default(T);
      }
      if (value == null) {
        return default(T);
      }
      if (value is T) {
        return (T)value;
      }
      // Successful conversions are cached per (source type, target type) pair; a failure may depend
      // on the value, so it is not cached, and each value is still converted.
      CastTypes cast = new CastTypes(value.GetType(), typeof(T));
      bool prevCast;
      if (canCast.TryGetValue(cast, out prevCast)) {
        if (!prevCast) {
          return default(T);
        }
      }
      T ret;
      try {
        ret = TypeHelper.Convert<T>(value);
        prevCast = true;
      } catch {
        ret = default(T);
        prevCast = false;
      }
      if (prevCast) {
        canCast[cast] = prevCast;
      }
      return ret;
    }

    public bool IsDialog { get; set; }

    /// <summary>
    /// Returns JsonValue.Null when the name is absent or when JsonValue.TryConvertValue rejects the
    /// stored value.
    /// </summary>
    public JsonValue this[string attributeName] {
      get {
        object val;
        if (!Attributes.TryGetValue(attributeName, out val)) {
          return JsonValue.Null;
        }
        object b;
        if (JsonValue.TryConvertValue(val, out b)) {
          return new JsonValue(b, false);
        }
        return JsonValue.Null;
      }
    }


    #region internal
    
    /// <summary>
    /// Key for the conversion cache. The XOR hash puts (A,B) and (B,A) in the same bucket, and
    /// Equals still tells them apart by order.
    /// </summary>
    public readonly struct CastTypes : IEquatable<CastTypes> {
      public readonly Type Lhs;
      public readonly Type Rhs;
      public CastTypes(Type lhs, Type rhs) {
        this.Lhs = lhs;
        this.Rhs = rhs;
      }
      public override bool Equals(object obj) {
        if (obj == null) {
          return false;
        }
        var casted = obj as CastTypes?;
        if (casted == null) {
          return false;
        }
        return casted.Value.Lhs == this.Lhs && casted.Value.Rhs == this.Rhs;
      }
      public bool Equals(CastTypes b) {
        return b.Lhs == this.Lhs && b.Rhs == this.Rhs;
      }
      public override int GetHashCode() {
        return this.Lhs.GetHashCode() ^ this.Rhs.GetHashCode();
      }
      public static bool operator ==(CastTypes lhs, CastTypes rhs) {
        return lhs.Equals(rhs);
      }
      public static bool operator !=(CastTypes lhs, CastTypes rhs) {
        return !lhs.Equals(rhs);
      }
    }

    private static Dictionary<CastTypes, bool> canCast {
      get {
        if (_canCast != null) {
          return _canCast;
        }
        _canCast = new Dictionary<CastTypes, bool>();
        return _canCast;
      }
    }

    #endregion
  }

}
