/*
 * Marks fields set in the editor; MeansImplicitUse with Assign makes JetBrains code analysis treat
 * them as implicitly assigned.
 */
using System;

namespace JetBrains.Annotations
{
    [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
    public sealed class EditorAssignedAttribute : Attribute
    {
        public EditorAssignedAttribute()
        {
        }

        public EditorAssignedAttribute([NotNull] string comment)
        {
            Comment = comment;
        }

        [NotNull]
        public string Comment { get; private set; }
    }
}
