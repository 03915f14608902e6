/*
 * Compares two logic setting snapshots field by field for equality.
 */
namespace LorreVex.Setting.Domain.Common
{
    public static class LogicSettingExtensions
    {
        public static bool DeepEquals(this LogicSettingSnapshot a, LogicSettingSnapshot b)
        {
            if (a.Category != b.Category) return false;
            if (a.TargetType != b.TargetType) return false;
            if (a.Mode != b.Mode) return false;

            // These throw when a snapshot breaks the shape that LogicSettingSnapshot produces for
            // its mode, for example a Default snapshot that has a parameter list.
            if (a.Mode == LogicSettingMode.Default.Id)
            {
                if (a.LogicId != default || b.LogicId != default)     throw new Exception();
                if (a.Parameters != null || b.Parameters != null) throw new Exception();
                if (a.RawSnippet != null || b.RawSnippet != null) throw new Exception();
            }

            if (a.Mode == LogicSettingMode.DefinedLogic.Id)
            {
                if (a.RawSnippet != null || b.RawSnippet != null) throw new Exception();

                if (a.LogicId != b.LogicId)
                    return false;
                if (a.Parameters.Count != b.Parameters.Count)
                    return false;

                // Parameters are compared by position, so the same pairs in another order, such as
                // [X, Y] against [Y, X], count as different.
                foreach (var index in Enumerable.Range(0, a.Parameters.Count))
                {
                    if (a.Parameters[index].Name != b.Parameters[index].Name ||
                        a.Parameters[index].Value != b.Parameters[index].Value ||
                        a.Parameters[index].ValueType != b.Parameters[index].ValueType)
                        return false;
                }
            }

            if (a.Mode == LogicSettingMode.RawSnippet.Id)
            {
                if (a.LogicId != default || b.LogicId != default)     throw new Exception();
                if (a.Parameters != null || b.Parameters != null) throw new Exception();
                // Snippets are compared as exact strings, so case and whitespace matter.
                if (a.RawSnippet != b.RawSnippet) return false;
            }

            // A mode id outside the three known ones counts as equal once category, target type
            // and mode match.
            return true;
        }
    }
} // namespace
