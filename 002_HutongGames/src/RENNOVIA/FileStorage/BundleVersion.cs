/*
 * Extends the bundle identity with a serialized content hash string and CRC value, and caches a
 * hash code for each of the four fields. GetHashCode combines all four by XOR and recomputes them
 * when any is zero. Equals matches only other BundleVersion instances with the same four field values.
 * GetHash128 turns the hash string into the Hash128 that DownloadingProgress passes to Unity's
 * bundle cache check.
 */
using UnityEngine;
using System;
using System.Text;

namespace RENNOVIA.FileStorage
{
    [Serializable]
    public class BundleVersion : BundleInfo
    {
        [SerializeField]
        protected string hash = string.Empty;

        /// <summary>
        /// Like the base hashes, these are not serialized and are rebuilt by GetHashCode when found
        /// to be zero.
        /// </summary>
        protected int hash_hash;

        [SerializeField]
        protected uint crc;

        protected int crc_hash;

        public BundleVersion(string name, string subpath, string hash, uint crc) : base(name, subpath)
        {
            // Repeats the base constructor's assignments, then fills all four cached hashes in one
            // place below.
            this.name = name ?? string.Empty;
            this.subpath = subpath ?? string.Empty;
            this.hash = hash ?? string.Empty;
            this.crc = crc;

            name_hash = this.name.GetHashCode();
            subpath_hash = this.subpath.GetHashCode();
            hash_hash = this.hash.GetHashCode();
            crc_hash = this.crc.GetHashCode();
        }

        public string Hash
        {
            get { return hash; }
            set
            {
                hash = value ?? string.Empty;
                hash_hash = hash.GetHashCode();
            }
        }

        public uint CRC
        {
            get { return crc; }
            set
            {
                crc = value;
                crc_hash = crc.GetHashCode();
            }
        }

        public override bool Equals(object obj)
        {
            var bundle = obj as BundleVersion;
            if (bundle == null)
            {
                return false;
            }

            return Equals(bundle);
        }

        public bool Equals(BundleVersion obj)
        {
            if (obj == null)
            {
                return false;
            }

            return name == obj.name && subpath == obj.subpath && hash == obj.hash && crc == obj.crc;
        }

        public override int GetHashCode()
        {
            // If any of the four cached codes is zero, for example after Unity restores only the
            // serialized fields, all of them are recomputed first.
            if (name_hash * subpath_hash * hash_hash * crc_hash == 0)
            {
                ReCalkHashes();
            }

            return name_hash ^ subpath_hash ^ crc_hash ^ hash_hash;
        }

        /// <summary>
        /// This hides rather than overrides the base method, so this is the version that
        /// GetHashCode here calls, refreshing all four fields.
        /// </summary>
        public void ReCalkHashes()
        {
            name_hash = name.GetHashCode();
            subpath_hash = subpath.GetHashCode();
            hash_hash = hash.GetHashCode();
            crc_hash = crc.GetHashCode();
        }

        public Hash128 GetHash128()
        {
            // Hash128.Parse reads the text as hex; an empty string skips parsing and yields the
            // four-zero constructor value.
            if (!string.IsNullOrEmpty(hash))
            {
                return Hash128.Parse(hash);
            }

            return new Hash128(0, 0, 0, 0);
        }

        public string ToDebugStr()
        {
            var stringBuilder = new StringBuilder(name.Length + hash.Length + 20);
            stringBuilder.Append('\"');
            stringBuilder.Append(name);
            stringBuilder.Append("\" \"");
            stringBuilder.Append(subpath);
            stringBuilder.Append("\" \"");
            stringBuilder.Append(hash);
            stringBuilder.Append("\" \"");
            stringBuilder.Append(crc.ToString());
            stringBuilder.Append('\"');

            return stringBuilder.ToString();
        }
    }
}
