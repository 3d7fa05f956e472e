/*
 * Exposes a Java interface to .NET as four read-only properties, each returning a Java File for a
 * storage directory. The Register attributes tie the interface and each getter to their Java names
 * and JNI signatures. They also name the invoker type the Android runtime uses to wrap Java
 * objects that implement the interface.
 */
using System;
using Android.Runtime;

namespace Bindings.FabricSdk.Services.Persistence
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']"
    [Register ("io/fabric/sdk/android/services/persistence/FileStore", "", "Bindings.FabricSdk.Services.Persistence.IFileStoreInvoker")]
    public interface IFileStore : global::Android.Runtime.IJavaObject, IDisposable
    {

        /// <summary>
        /// The signature ()Ljava/io/File; means the Java getter takes no arguments and returns a
        /// java.io.File. The connector string names the handler on the invoker class in the
        /// FabricSdk.Platform assembly.
        /// </summary>
        global::Java.IO.File CacheDir {
            // Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']/method[@name='getCacheDir' and count(parameter)=0]"
            [Register ("getCacheDir", "()Ljava/io/File;", "GetGetCacheDirHandler:Bindings.FabricSdk.Services.Persistence.IFileStoreInvoker, FabricSdk.Platform")]
            get;
        }

        /// <summary>
        /// Follows the same binding pattern as CacheDir, mapped to the Java getExternalCacheDir
        /// getter.
        /// </summary>
        global::Java.IO.File ExternalCacheDir {
            // Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']/method[@name='getExternalCacheDir' and count(parameter)=0]"
            [Register ("getExternalCacheDir", "()Ljava/io/File;", "GetGetExternalCacheDirHandler:Bindings.FabricSdk.Services.Persistence.IFileStoreInvoker, FabricSdk.Platform")]
            get;
        }

        /// <summary>
        /// Maps to the Java getExternalFilesDir getter, with the same signature.
        /// </summary>
        global::Java.IO.File ExternalFilesDir {
            // Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']/method[@name='getExternalFilesDir' and count(parameter)=0]"
            [Register ("getExternalFilesDir", "()Ljava/io/File;", "GetGetExternalFilesDirHandler:Bindings.FabricSdk.Services.Persistence.IFileStoreInvoker, FabricSdk.Platform")]
            get;
        }

        /// <summary>
        /// The Register name, not the C# property name, selects the Java method getFilesDir, so the
        /// property can be renamed without breaking the mapping.
        /// </summary>
        global::Java.IO.File FilesDir {
            // Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android.services.persistence']/interface[@name='FileStore']/method[@name='getFilesDir' and count(parameter)=0]"
            [Register ("getFilesDir", "()Ljava/io/File;", "GetGetFilesDirHandler:Bindings.FabricSdk.Services.Persistence.IFileStoreInvoker, FabricSdk.Platform")]
            get;
        }
    }
}
