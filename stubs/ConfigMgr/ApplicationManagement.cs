// Stand-in for the ConfigMgr SDK's application model (Microsoft.ConfigurationManagement.ApplicationManagement):
// applications, deployment types, installers, content and detection methods.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;

namespace Microsoft.ConfigurationManagement.ApplicationManagement
{
    public enum ContentHandlingMode { DoNothing, Download, DownloadContentForStreaming }

    public enum DetectionMethod { ProductCode, Script, Enhanced }

    public enum ExecutionContext { Any, User, System }

    public enum ScriptLanguage { VBScript, JavaScript, PowerShell }

    public static class Validator
    {
        public static void CheckForNull(object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }
    }

    [Serializable]
    public class ObjectId
    {
        public ObjectId(string scope, string name)
        {
            Scope = scope;
            Name = name;
        }

        public string Scope { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>An object identified by authoring scope, logical name and revision.</summary>
    [Serializable]
    public abstract class NamedObject
    {
        public static string DefaultScope { get; set; }

        protected NamedObject(ObjectId id)
        {
            Scope = id != null ? id.Scope : DefaultScope;
            Name = id != null ? id.Name : GetType().Name + "_" + Guid.NewGuid().ToString();
        }

        public string Scope { get; private set; }
        public string Name { get; private set; }
        public int? Version { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    [Serializable]
    public class AppDisplayInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Language { get; set; }
        public string Publisher { get; set; }
        public string ReleaseDate { get; set; }
        public string Version { get; set; }
    }

    [Serializable]
    public class AppDisplayInfoCollection : CustomCollection<AppDisplayInfo>
    {
        public string DefaultLanguage { get; set; }
    }

    [Serializable]
    public class Application : NamedObject
    {
        public Application() : base(null)
        {
            Enabled = true;
            Tags = new CustomCollection<string>();
            DisplayInfo = new AppDisplayInfoCollection();
            DeploymentTypes = new CustomCollection<DeploymentType>();
        }

        public string Publisher { get; set; }
        public string SoftwareVersion { get; set; }
        public bool AutoInstall { get; set; }
        public bool Enabled { get; set; }
        public CustomCollection<string> Tags { get; private set; }
        public AppDisplayInfoCollection DisplayInfo { get; private set; }
        public CustomCollection<DeploymentType> DeploymentTypes { get; private set; }
    }

    [Serializable]
    public class DeploymentType : NamedObject
    {
        public DeploymentType(Installer installer, string technology, string hostingTechnology) : base(null)
        {
            Init(technology, hostingTechnology, installer);
        }

        public DeploymentType(ObjectId id, string technology) : base(id)
        {
            Init(technology, "Native", null);
        }

        private void Init(string technology, string hostingTechnology, Installer installer)
        {
            Technology = technology;
            HostingTechnology = hostingTechnology;
            Installer = installer ?? Installer.ForTechnology(technology);
            Dependencies = new DcmRuleSet<DeploymentTypeRule>();
            Requirements = new DcmRuleSet<Rule>();
            Supersedes = new DcmRuleSet<DeploymentTypeRule>();
        }

        public string Technology { get; private set; }
        public string HostingTechnology { get; private set; }
        public Installer Installer { get; private set; }
        public DcmRuleSet<DeploymentTypeRule> Dependencies { get; private set; }
        public DcmRuleSet<Rule> Requirements { get; private set; }
        public DcmRuleSet<DeploymentTypeRule> Supersedes { get; private set; }
    }

    [Serializable]
    public class ContentFile
    {
        public string Name { get; set; }
        public long Size { get; set; }
    }

    [Serializable]
    public class Content
    {
        public Content()
        {
            Id = "Content_" + Guid.NewGuid().ToString();
            Files = new CustomCollection<ContentFile>();
        }

        public string Id { get; private set; }
        public string Location { get; set; }
        public CustomCollection<ContentFile> Files { get; private set; }
        public bool FallbackToUnprotectedDP { get; set; }
        public ContentHandlingMode OnFastNetwork { get; set; }
        public ContentHandlingMode OnSlowNetwork { get; set; }
        public bool PeerCache { get; set; }
        public bool PinOnClient { get; set; }
    }

    /// <summary>Points an installer action at one of its contents by the content's ID.</summary>
    [Serializable]
    public class ContentRef
    {
        public ContentRef(Content content)
        {
            Validator.CheckForNull(content, "content");
            Id = content.Id;
        }

        public string Id { get; private set; }
    }

    public static class ContentImporter
    {
        /// <summary>Builds a content whose files are every file below the folder, named relative to it.</summary>
        public static Content CreateContentFromFolder(string folder)
        {
            DirectoryInfo root = new DirectoryInfo(folder);
            if (!root.Exists) throw new DirectoryNotFoundException(folder);
            Content content = new Content { Location = folder };
            string prefix = root.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (FileInfo f in root.GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.FullName, StringComparer.OrdinalIgnoreCase))
                content.Files.Add(new ContentFile { Name = f.FullName.Substring(prefix.Length), Size = f.Length });
            return content;
        }
    }

    [Serializable]
    public class Script
    {
        public string Text { get; set; }
        public string Language { get; set; }
    }

    [Serializable]
    public class EnhancedDetectionMethod
    {
        public EnhancedDetectionMethod() { Settings = new CustomCollection<SimpleSetting>(); }

        public CustomCollection<SimpleSetting> Settings { get; private set; }
        public Rule Rule { get; set; }

        /// <summary>Checks that there is a rule and that every setting it refers to is among Settings.</summary>
        public void Validate()
        {
            if (Rule == null) throw new InvalidOperationException("The enhanced detection method has no rule.");
            Expression e = Rule.Expression as Expression;
            if (e == null) return;
            foreach (SettingReference r in e.Operands.OfType<SettingReference>())
                if (!Settings.Any(s => s.LogicalName == r.SettingLogicalName))
                    throw new InvalidOperationException("The detection rule refers to setting '" + r.SettingLogicalName + "', which the method does not hold.");
        }
    }

    /// <summary>What a deployment type runs and how it finds out whether it is installed.</summary>
    [Serializable]
    public abstract class Installer
    {
        protected Installer(string technology)
        {
            Technology = technology;
            Contents = new CustomCollection<Content>();
        }

        public string Technology { get; private set; }
        public CustomCollection<Content> Contents { get; private set; }
        public ContentRef InstallContent { get; set; }
        public string InstallCommandLine { get; set; }
        public string UninstallCommandLine { get; set; }
        public ExecutionContext ExecutionContext { get; set; }
        public bool? RequiresLogOn { get; set; }
        public int ExecuteTime { get; set; }
        public DetectionMethod DetectionMethod { get; set; }
        public EnhancedDetectionMethod EnhancedDetectionMethod { get; set; }

        internal static Installer ForTechnology(string technology)
        {
            switch ((technology ?? string.Empty).ToUpperInvariant())
            {
                case "MSI": return new MsiInstaller();
                case "APPV":
                case "APPV5X": return new AppVInstaller.AppvInstaller(technology);
                default: return new ScriptInstaller();
            }
        }

        /// <summary>Copies every value the source and this installer have in common.</summary>
        public void CopyFrom(Installer source)
        {
            Validator.CheckForNull(source, "source");
            if (ReferenceEquals(source, this)) return;
            for (Type t = source.GetType(); t != typeof(object); t = t.BaseType)
            {
                if (!t.IsInstanceOfType(this)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(this, f.GetValue(source));
            }
        }
    }

    [Serializable]
    public class ScriptInstaller : Installer
    {
        public ScriptInstaller() : base("Script") { }

        public Script DetectionScript { get; set; }
    }

    [Serializable]
    public class MsiInstaller : Installer
    {
        public MsiInstaller() : base("MSI") { }

        public string ProductCode { get; set; }
        public string SourceUpdateProductCode { get; set; }
    }
}

namespace Microsoft.ConfigurationManagement.ApplicationManagement.Msi
{
    // The portal imports this namespace without calling any type of it.
    internal static class NamespaceMarker { }
}
