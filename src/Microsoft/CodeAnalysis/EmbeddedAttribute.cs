/*
 * Declares an empty, internal, sealed attribute class with no members.
 */
namespace Microsoft.CodeAnalysis {
  internal sealed class EmbeddedAttribute : System.Attribute { }
}
