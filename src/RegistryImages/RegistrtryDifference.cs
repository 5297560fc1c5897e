/*
 * Builds a difference tree between two registry images. GetTreeDifference compares the four hives
 * pair by pair. For each pair, GetKeyDifference makes two passes. The first pass flags whatever
 * exists only on the left as removed, and the second flags whatever exists only on the right as
 * added. A value present on both sides with different content is recorded once: the right-hand
 * value is flagged as changed, and the left-hand content is kept as OldValue.
 */
namespace SyviTec.RegistryImages
{
    public static class RegistrtryDifference
    {
        public static RegistryTreeImage GetTreeDifference(RegistryTreeImage left, RegistryTreeImage right)
        {
            var diffTree = new RegistryTreeImage();

            diffTree.HKEY_CLASSES_ROOT = GetKeyDifference(left.HKEY_CLASSES_ROOT, right.HKEY_CLASSES_ROOT);
            diffTree.HKEY_CURRENT_CONFIG = GetKeyDifference(left.HKEY_CURRENT_CONFIG, right.HKEY_CURRENT_CONFIG);
            diffTree.HKEY_CURRENT_USER = GetKeyDifference(left.HKEY_CURRENT_USER, right.HKEY_CURRENT_USER);
            diffTree.HKEY_LOCAL_MACHINE = GetKeyDifference(left.HKEY_LOCAL_MACHINE, right.HKEY_LOCAL_MACHINE);

            return diffTree;
        }

        public static RegistryKeyNode GetKeyDifference(RegistryKeyNode leftKeyNode, RegistryKeyNode rightKeyNode)
        {
            // The diff root takes the left key's name. Every key added later is located by a full
            // path that starts with this name, so both inputs must be the same hive, or
            // AddChildKey throws.
            var diff = new RegistryKeyNode(leftKeyNode.KeyName);

            InnerDifference(ref diff, leftKeyNode, rightKeyNode, removeFlag: true, addFlag: false);
            InnerDifference(ref diff, rightKeyNode, leftKeyNode, removeFlag: false, addFlag: true);

            return diff;
        }

        private static void InnerDifference(ref RegistryKeyNode diff, RegistryKeyNode leftKeyNode, RegistryKeyNode rightKeyNode, bool removeFlag, bool addFlag)
        {
            foreach (var child in leftKeyNode.SubKeys)
            {
                // The lookup uses the child's full path. rightKeyNode is passed unchanged into the
                // recursion below, so it stays the hive root, and nested keys are matched by
                // absolute path.
                if (!rightKeyNode.IsChildExists(child))
                {
                    // A key missing on the other side is copied with its whole subtree and all its
                    // values. The later recursion into it finds those entries already present and
                    // does not duplicate them.
                    diff.AddChildKey(child, removeFlag, addFlag, recurcive: true, withValues: true);
                }
                else
                {
                    /*add values*/
                    var pairedKey = rightKeyNode.FindChild(child);

                    InnerTakeValuesDifference(ref diff, child, pairedKey, removeFlag, addFlag);
                }

                InnerDifference(ref diff, child, rightKeyNode, removeFlag, addFlag);
            }
        }

        private static void InnerTakeValuesDifference(ref RegistryKeyNode diff, RegistryKeyNode leftKeyNode, RegistryKeyNode rightKeyNode, bool removeFlag, bool addFlag)
        {
            foreach (var value in leftKeyNode.Values)
            {
                var pairedValue = rightKeyNode.GetValueNodeByName(value.ValueName);
                if (pairedValue != null)
                {
                    if (!value.Equals(pairedValue))
                    {
                        var rKey = diff.AddChildKey(leftKeyNode);
                        var exist = rKey.IsExistValue(pairedValue.ValueName);
                        if (!exist)
                        {
                            // In the second pass this value already exists on the diff key, so the
                            // same change is not recorded a second time.
                            var changedValue = rKey.AddValue(pairedValue, changeFlag: true);
                            changedValue.OldValue = value.Value;
                        }
                    }
                }
                else
                {
                    // A value that exists only on this side is flagged with the current pass's
                    // flags: removed in the first pass, added in the second.
                    var rKey = diff.AddChildKey(leftKeyNode);
                    rKey.AddValue(value, addFlag, removeFlag);
                }
            }
        }
    }
}
