/*
 * Holds one root node per hive and routes key paths to the right hive. A path's root name picks
 * the hive by an exact match. Find and remove are then delegated to that hive's node, and an
 * unknown root gives null. Import leaves construction to an importer.
 */
using System;

namespace SyviTec.RegistryImages
{
    public class RegistryTreeImage
    {
        public RegistryKeyNode HKEY_CLASSES_ROOT = new RegistryKeyNode("HKEY_CLASSES_ROOT");
        public RegistryKeyNode HKEY_CURRENT_USER = new RegistryKeyNode("HKEY_CURRENT_USER");
        public RegistryKeyNode HKEY_LOCAL_MACHINE = new RegistryKeyNode("HKEY_LOCAL_MACHINE");
        public RegistryKeyNode HKEY_CURRENT_CONFIG = new RegistryKeyNode("HKEY_CURRENT_CONFIG");

        public static RegistryTreeImage Import(IRegistryTreeImageImporter importer)
        {
            // A null importer throws InvalidOperationException instead of returning an empty
            // image.
            if (importer != null)
                return importer.ImporRegistryTreeImage();
            else
                throw new InvalidOperationException("Registry tree image importer is not specified.");
        }

        /// <summary>
        /// An unknown root name gives a null hive, so the key is reported as not found.
        /// </summary>
        public RegistryKeyNode FindKeyNode(string keyPath)
        {
            return GetHkeyForPath(keyPath)?.FindChild(keyPath);
        }

        public RegistryKeyNode RemoveKeyNode(string keyPath)
        {
            // An unknown root gives null, the same result as a key that is not found.
            return GetHkeyForPath(keyPath)?.RemoveChild(keyPath);
        }

        public RegistryKeyNode GetHkeyForPath(string keyPath)
        {
            return GetHkeyForPath(this, keyPath);
        }

        public static RegistryKeyNode GetHkeyForPath(RegistryTreeImage image, string keyPath)
        {
            string rootKeyName = RegistryKeyNode.GetRootName(keyPath);
            var result = image.GetHKeyNode(rootKeyName);
            return result;
        }

        private RegistryKeyNode GetHKeyNode(string hkeyName)
        {
            // The match is exact and case-sensitive, so "hkey_current_user" or "HKCU" returns
            // null.
            switch (hkeyName)
            {
                case RegistryKeyNode.HKEY_CLASSES_ROOT_NAME:
                    return HKEY_CLASSES_ROOT;
                case RegistryKeyNode.HKEY_CURRENT_USER_NAME:
                    return HKEY_CURRENT_USER;
                case RegistryKeyNode.HKEY_LOCAL_MACHINE_NAME:
                    return HKEY_LOCAL_MACHINE;
                case RegistryKeyNode.HKEY_CURRENT_CONFIG_NAME:
                    return HKEY_CURRENT_CONFIG;
                default:
                    return null;
            }
        }
    }
}
