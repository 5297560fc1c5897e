/*
 * A tree node for one registry key. Children are stored in a dictionary keyed by segment name, and
 * values in a list. Every find, add and remove takes a bracketed full path that starts with this
 * node's own name. InnerPerformAction checks that root and then walks the path one segment at a
 * time. Parent links let GetKeyRegistryPath rebuild a node's path. The add, remove and change
 * flags mark a node's status in a difference tree, and ToString displays them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;

namespace SyviTec.RegistryImages
{
    public class RegistryKeyNode
    {
        #region Static contracts
        public const string HKEY_CLASSES_ROOT_NAME = "HKEY_CLASSES_ROOT";
        public const string HKEY_CURRENT_USER_NAME = "HKEY_CURRENT_USER";
        public const string HKEY_LOCAL_MACHINE_NAME = "HKEY_LOCAL_MACHINE";
        public const string HKEY_CURRENT_CONFIG_NAME = "HKEY_CURRENT_CONFIG";

        private const char RegPathKeySeparator = '\\';

        enum RegImageAction
        {
            Find,
            AddChild,
            Remove,
        }

        /// <summary>
        /// True for any line that starts with '[' and has a ']' later on.
        /// </summary>
        public static bool IsRegistryKeyNodeImage(string line)
        {
            return RegistryImageRegExpressions.RegKeyRegex.IsMatch(line);
        }

        public RegistryKeyNode(string keyName)
            :this(keyName, new List<RegistryValueNode>())
        {}

        #endregion

        #region Fields

        /// <summary>
        /// Keyed by each child's KeyName with the default ordinal, case-sensitive comparer, so
        /// "Software" and "SOFTWARE" would be two separate children.
        /// </summary>
        private readonly Dictionary<string, RegistryKeyNode> _subKeys = new Dictionary<string, RegistryKeyNode>();
        private readonly List<RegistryValueNode> _values = new List<RegistryValueNode>();

        public readonly string KeyName;
        #endregion

        #region Properties

        internal bool AddFlag { get; set; }
        internal bool RemoveFlag { get; set; }
        internal bool ChangeFlag { get; set; }

        public RegistryKeyNode ParentKey { get; protected set; }

        /// <summary>
        /// Each call returns a new list copied from the dictionary, so callers can add or remove
        /// children while iterating it. Values, by contrast, exposes the live list.
        /// </summary>
        public IEnumerable<RegistryKeyNode> SubKeys { get => _subKeys.Select(entry => entry.Value).ToList(); }
        public List<RegistryValueNode> Values { get => _values; }
        #endregion

        #region Constructor
        /// <summary>
        /// The given value nodes are added to the list by reference, not as copies.
        /// </summary>
        public RegistryKeyNode(string keyName, IEnumerable<RegistryValueNode> values)
        {
            KeyName = keyName;
            Values.AddRange(values);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds the key path, and by default its subkeys, with both flags cleared and without
        /// copying values.
        /// </summary>
        public RegistryKeyNode AddChildKey(RegistryKeyNode childKeyNode, bool recurcive = true)
        {
            return AddChildKey(childKeyNode, false, false, recurcive);
        }

        /// <summary>
        /// The child is located by its full path, so it must share this node's root name. Any
        /// missing intermediate keys are created. With withValues, only values whose names are not
        /// yet present are copied. With recurcive, each descendant is added the same way under its
        /// own full path.
        /// </summary>
        internal RegistryKeyNode AddChildKey(RegistryKeyNode childKeyNode, bool removeFlag, bool addFlag, bool recurcive = true, bool withValues = false)
        {
            var added = AddChildKey(childKeyNode.GetKeyRegistryPath(), removeFlag, addFlag);

            if (withValues)
            {
                added.AddValueRange(childKeyNode.Values, addFlag, removeFlag);
            }

            if (recurcive)
            {
                foreach (var subKey in childKeyNode.SubKeys)
                {
                    AddChildKey(subKey, removeFlag, addFlag, true, withValues);
                }
            }

            return added;
        }

        public RegistryKeyNode AddChildKey(string line)
        {
            return AddChildKey(line, false, false);
        }

        /// <summary>
        /// An existing node is reused instead of duplicated, but its add and remove flags are
        /// overwritten. ChangeFlag is left untouched.
        /// </summary>
        internal RegistryKeyNode AddChildKey(string line, bool removeFlag, bool addFlag)
        {
            var child = FindChild(line) ?? InnerPerformAction(line, RegImageAction.AddChild);
            child.RemoveFlag = removeFlag;
            child.AddFlag = addFlag;
            return child;
        }

        public RegistryKeyNode FindChild(RegistryKeyNode childKeyNode)
        {
            return FindChild(childKeyNode.GetKeyRegistryPath());
        }

        public RegistryKeyNode FindChild(string strPath)
        {
            return InnerPerformAction(strPath, RegImageAction.Find);
        }

        public bool IsChildExists(RegistryKeyNode childKeyNode)
        {
            return IsChildExists(childKeyNode.GetKeyRegistryPath());
        }
        public bool IsChildExists(string strPath)
        {
            return InnerPerformAction(strPath, RegImageAction.Find) != null;
        }

        /// <summary>
        /// Returns the removed key's former parent, or null when the path does not lead to an
        /// existing key.
        /// </summary>
        public RegistryKeyNode RemoveChild(string strPath)
        {
            return InnerPerformAction(strPath, RegImageAction.Remove);
        }

        public static string GetRootName(string strPath)
        {
            var registryPath = GetRegistryPathFromStrImage(strPath);
            return registryPath.Before(RegPathKeySeparator);
        }

        /// <summary>
        /// Later assignments win, so ChangeFlag outranks RemoveFlag, which outranks AddFlag. With
        /// no flag set, the text begins with a space.
        /// </summary>
        public override string ToString()
        {
            var regImage = string.Empty;
            if (AddFlag) regImage = "[ADD]";
            if (RemoveFlag) regImage = "[REMOVE]";
            if (ChangeFlag) regImage = "[CHANGE]";
            return regImage + " " + GetKeyRegistryPath();
        }

        /// <summary>
        /// Walks up the parent links and prepends each name. For example, Run under Software under
        /// HKEY_CURRENT_USER gives "[HKEY_CURRENT_USER\Software\Run]". A node with no parent gives
        /// "[Name]".
        /// </summary>
        public string GetKeyRegistryPath()
        {
            var parent = this;

            string regImage = parent.KeyName;

            while (parent.ParentKey != null)
            {
                parent = parent.ParentKey;
                regImage = parent.KeyName + RegPathKeySeparator + regImage;
            }

            return string.Format("[{0}]", regImage);
        }

        public RegistryValueNode GetValueNodeByName(string name)
        {
            // The name comparison is exact and case-sensitive, and the first match wins. AddValue
            // does not check for an existing name, so duplicate names are possible.
            return _values.FirstOrDefault(val => val.ValueName == name);
        }

        public bool IsExistValue(string name)
        {
            return GetValueNodeByName(name) != null;
        }

        public void AddValueRange(IEnumerable<RegistryValueNode> values, bool addFlag = false, bool removeFlag = false, bool changeFlag = false)
        {
            foreach (var value in values)
            {
                if (!IsExistValue(value.ValueName))
                {
                    AddValue(value, addFlag, removeFlag, changeFlag);
                }
            }
        }


        public RegistryValueNode AddValue(RegistryValueNode value, bool addFlag = false, bool removeFlag = false, bool changeFlag = false)
        {
            // A new node is built from value, and the flags are set on that new object, so the
            // caller's node keeps its own flags.
            var newValue = new RegistryValueNode(value);
            Values.Add(newValue);
            newValue.AddFlag = addFlag;
            newValue.RemoveFlag = removeFlag;
            newValue.ChangeFlag = changeFlag;
            return newValue;
        }


        /// <summary>
        /// When both brackets are present the text between them is kept. Otherwise the input is
        /// returned unchanged.
        /// </summary>
        private static string GetRegistryPathFromStrImage(string strImage)
        {
            if (strImage.ContainsOrI("[") &&
                strImage.ContainsOrI("]"))
                return strImage.After("[").Before("]");
            return strImage;
        }

        /// <summary>
        /// The line must match RegKeyRegex, so a path without a leading '[' throws
        /// ArgumentException here. Empty brackets resolve to this node. A different root throws;
        /// for example, "[HKEY_LOCAL_MACHINE\X]" passed to the HKEY_CURRENT_USER node throws
        /// InvalidOperationException.
        /// </summary>
        private RegistryKeyNode InnerPerformAction(string line, RegImageAction action)
        {
            if (IsRegistryKeyNodeImage(line))
            {
                var registryPath = GetRegistryPathFromStrImage(line);
                if (string.IsNullOrEmpty(registryPath))
                    return this;

                var hKeyRootName = GetRootName(registryPath);

                if (hKeyRootName == KeyName)
                {
                    return InnerPerformAction(this, registryPath, action);
                }
                else
                {
                    throw new System.InvalidOperationException(
                        $"Registry key \"{line}\" cannot be parsed for this parent. Registry image line contains another parent key.");
                }
            }
            else
            {
                throw new System.ArgumentException($"The \"{line}\" line is not a valid registry key image.");
            }
        }

        /// <summary>
        /// Example Find on HKEY_CURRENT_USER with "HKEY_CURRENT_USER\Software\Run". The first
        /// segment equals this node's name, so the walk retries here with "Software\Run". The child
        /// Software exists and two segments remain, so it descends with "Run". Run exists and is
        /// the only segment left, so it is returned.
        /// </summary>
        private RegistryKeyNode InnerPerformAction(RegistryKeyNode currentParent, string line, RegImageAction action)
        {
            var keys = line.Split(RegPathKeySeparator);

            if (!keys.Any())
                throw new System.ArgumentException($"Registry key image cannot be empty.");

            var currentKey = keys[0];

            if (currentKey == currentParent.KeyName)
                return InnerPerformAction(currentParent, line.After(RegPathKeySeparator), action);

            if (currentParent._subKeys.ContainsKey(currentKey))
            {
                if (action == RegImageAction.Find)
                    if (keys.Length == 1)
                        return currentParent._subKeys[currentKey];


                // Remove deletes only the final segment. A longer path keeps descending through
                // the recursion below.
                if (action == RegImageAction.Remove && keys.Length == 1)
                {
                    // Remove drops the last segment of the path from its parent.
                    currentParent._subKeys.Remove(currentKey);
                    return currentParent;
                }

                return InnerPerformAction(currentParent._subKeys[currentKey], line.After(RegPathKeySeparator), action);
            }

            if (currentKey == currentParent.KeyName)
                return InnerPerformAction(currentParent, line.After(RegPathKeySeparator), action);

            // A segment that matches no child is created only for AddChild; Find and Remove get
            // null instead.
            if (action == RegImageAction.AddChild)
            {
                var newKey = new RegistryKeyNode(currentKey);
                newKey.SetParentKey(currentParent);

                // The name differs from the line only when more segments follow. Recursing on the
                // new node first consumes its own name through the name check at the top.
                if (newKey.KeyName != line)
                    return InnerPerformAction(newKey, line, action);

                return newKey;
            }


            return null;
        }

        /// <summary>
        /// Registers this node in the parent's dictionary. Dictionary.Add throws on a duplicate
        /// name, and callers reach this only after failing to find one. A null parent is ignored.
        /// </summary>
        private void SetParentKey(RegistryKeyNode parentKey)
        {
            if (parentKey != null)
            {
                ParentKey = parentKey;
                ParentKey._subKeys.Add(this.KeyName, this);
            }
        }
        #endregion
    }
}
