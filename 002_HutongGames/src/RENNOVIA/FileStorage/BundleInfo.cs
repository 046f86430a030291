/*
 * Identifies a bundle by its name and folder subpath, storing null as empty. The constructor and
 * setters cache each string's hash in a field. GetHashCode works from these cached hashes, while
 * two instances are equal when both their names and their subpaths match.
 */
using UnityEngine;
using System;

namespace RENNOVIA.FileStorage
{
    [Serializable]
    public class BundleInfo
    {
        [SerializeField]
        protected string name = string.Empty;

        [SerializeField]
        protected string subpath = string.Empty;

        /// <summary>
        /// These are not serialized, so an instance restored by Unity starts with both at zero
        /// until ReCalkHashes runs.
        /// </summary>
        protected int name_hash;
        protected int subpath_hash;

        public BundleInfo(string name, string subpath)
        {
            this.name = name ?? string.Empty;
            this.subpath = subpath ?? string.Empty;

            name_hash = this.name.GetHashCode();
            subpath_hash = this.subpath.GetHashCode();
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value ?? string.Empty;
                name_hash = name.GetHashCode();
            }
        }

        public string Subpath
        {
            get { return subpath; }
            set
            {
                subpath = value ?? string.Empty;
                subpath_hash = subpath.GetHashCode();
            }
        }

        public override bool Equals(object obj)
        {
            var bundle = obj as BundleInfo;
            if (bundle == null)
            {
                return false;
            }

            return string.Equals(name, bundle.name) && string.Equals(subpath, bundle.subpath);
        }

        public override int GetHashCode()
        {
            // A zero product means at least one cached hash is unset, for example after
            // deserialization, so both are recomputed before combining.
            if (name_hash * subpath_hash == 0)
            {
                ReCalkHashes();
            }

            return name_hash ^ subpath_hash;
        }

        public void ReCalkHashes()
        {
            name_hash = name.GetHashCode();
            subpath_hash = subpath.GetHashCode();
        }

        /// <summary>
        /// With addFieldNames each field is labelled and quoted; otherwise the two values are
        /// joined with a single space.
        /// </summary>
        public string ToDebugStr(bool addFieldNames = false)
        {
            if (!addFieldNames)
            {
                return Name + " " + Subpath.ToString();
            }

            return "Name: \"" + Name + "\" Subpath: \"" + Subpath + "\"";
        }
    }
}
