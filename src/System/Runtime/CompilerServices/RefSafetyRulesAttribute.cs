/*
 * Declares an internal attribute that may be applied only to modules, at most once, and records
 * the integer version passed to its constructor.
 */
using System;

namespace System.Runtime.CompilerServices {
  [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
  internal sealed class RefSafetyRulesAttribute : Attribute {
    public readonly int Version;

    public RefSafetyRulesAttribute(int version) {
      this.Version = version;
    }
  }
}
