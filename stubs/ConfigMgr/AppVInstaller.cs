// Stand-in for the ConfigMgr SDK's App-V installer (Microsoft.ConfigurationManagement.ApplicationManagement.AppVInstaller):
// App-V deployment types built from a package's manifest (4.x .xml) or package file (5.x .appv).
using System;
using System.IO;

namespace Microsoft.ConfigurationManagement.ApplicationManagement.AppVInstaller
{
    [Serializable]
    public class AppvInstaller : Installer
    {
        public AppvInstaller() : this("AppV") { }

        internal AppvInstaller(string technology) : base(technology) { }

        /// <summary>The manifest or package file the deployment type was made from, relative to its content.</summary>
        public string ManifestFile { get; set; }

        public void CreateDetectAction()
        {
            DetectionMethod = DetectionMethod.Enhanced;
            if (EnhancedDetectionMethod == null) EnhancedDetectionMethod = new EnhancedDetectionMethod();
        }

        /// <summary>Points the install action at the first content, making one when the installer has none.</summary>
        public void CreateInstallAction()
        {
            if (Contents.Count == 0) Contents.Add(new Content());
            InstallContent = new ContentRef(Contents[0]);
        }

        internal static DeploymentType Create(string packageFile, string technology)
        {
            Validator.CheckForNull(packageFile, "packageFile");
            if (!File.Exists(packageFile)) throw new FileNotFoundException("The App-V package file could not be found.", packageFile);
            AppvInstaller installer = new AppvInstaller(technology) { ManifestFile = Path.GetFileName(packageFile) };
            Content content = ContentImporter.CreateContentFromFolder(Path.GetDirectoryName(Path.GetFullPath(packageFile)));
            content.OnFastNetwork = ContentHandlingMode.DownloadContentForStreaming;
            content.OnSlowNetwork = ContentHandlingMode.Download;
            installer.Contents.Add(content);
            installer.CreateInstallAction();
            installer.CreateDetectAction();
            DeploymentType dt = new DeploymentType(installer, technology, "Native");
            dt.Title = Path.GetFileNameWithoutExtension(packageFile);
            return dt;
        }
    }

    public class AppvContentImporter
    {
        public DeploymentType CreateDeploymentType(string manifestFile) { return AppvInstaller.Create(manifestFile, "AppV"); }
    }

    public class AppV5xContentImporter
    {
        public DeploymentType CreateDeploymentType(string appvFile) { return AppvInstaller.Create(appvFile, "AppV5X"); }
    }
}
