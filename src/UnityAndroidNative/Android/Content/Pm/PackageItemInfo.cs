/*
 * Exposes Android package-item metadata fields as C# properties. Each accessor reads or writes the
 * matching Java field by name through the base Get and Set helpers, so values always reflect the
 * current Java object and writes change it directly. The integer properties are Android resource
 * ids, and the string properties hold the package name, class name and non-localized label.
 */
using System;
using UnityAndroidNative.Java.Lang;
using UnityEngine;
using JetBrains.Annotations;
namespace UnityAndroidNative.Android.Content.Pm
{
    public class PackageItemInfo : Java.Lang.Object {
        /// <summary>
        /// The Java field names must match exactly, because a misspelled name fails only at
        /// runtime.
        /// </summary>
        public string PackageName {
            get => Get<string>("packageName");
            set => Set("packageName", value);
        }
        
        public string Name {
            get => Get<string>("name");
            set => Set("name", value);
        }
        
        public int LabelRes {
            get => Get<int>("labelRes");
            set => Set("labelRes", value);
        }
        
        /// <summary>
        /// Read as a string, though on the Java side the field is a CharSequence.
        /// </summary>
        public string NonLocalizedLabel {
            get => Get<string>("nonLocalizedLabel");
            set => Set("nonLocalizedLabel", value);
        }
        
        public int Icon {
            get => Get<int>("icon");
            set => Set("icon", value);
        }
        
        public int Banner {
            get => Get<int>("banner");
            set => Set("banner", value);
        }
        
        public int Logo {
            get => Get<int>("logo");
            set => Set("logo", value);
        }

        
        /// <summary>
        /// Forwards the source to the base constructor, which performs the copy.
        /// </summary>
        public PackageItemInfo(PackageItemInfo orig) : base(orig) { }
        internal PackageItemInfo(IntPtr obj) : base(obj) { }

        public PackageItemInfo() : base() { }
    }
}
