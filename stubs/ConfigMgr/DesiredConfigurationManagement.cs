// Stand-in for the ConfigMgr SDK's desired-configuration object model (DcmObjectModel):
// settings, data types, operators, expressions and rules used by detection methods and requirements.
using System;
using System.Collections.ObjectModel;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;

namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement
{
    [Serializable]
    public class CustomCollection<T> : Collection<T> { }

    [Serializable]
    public class DcmRuleSet<T> : CustomCollection<T> { }

    /// <summary>A setting data type, compared by name.</summary>
    [Serializable]
    public class DataType
    {
        public static readonly DataType String = new DataType { Name = "String" };
        public static readonly DataType Int64 = new DataType { Name = "Int64" };
        public static readonly DataType Version = new DataType { Name = "Version" };
        public static readonly DataType Other = new DataType { Name = "Other" };

        public string Name { get; set; }

        public override string ToString() { return Name; }
        public override bool Equals(object obj) { DataType d = obj as DataType; return d != null && string.Equals(d.Name, Name, StringComparison.OrdinalIgnoreCase); }
        public override int GetHashCode() { return (Name ?? string.Empty).ToLowerInvariant().GetHashCode(); }
        public static bool operator ==(DataType a, DataType b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(DataType a, DataType b) { return !(a == b); }
    }

    public enum ConfigurationItemPartType { File, Folder, RegistryKey, RegistryValue }

    public enum ConfigurationItemSettingMethodType { Value, Count }

    public enum ConfigurationItemSettingSourceType { None, File, Folder, Registry }

    public enum NoncomplianceSeverity { None, Informational, Warning, Critical }

    public enum RegistryRootKey { ClassesRoot, CurrentUser, LocalMachine, Users, CurrentConfig }

    [Serializable]
    public class LocalizableString
    {
        public LocalizableString(string resourceId) { ResourceId = resourceId; }
        public string ResourceId { get; private set; }
        public string Text { get; set; }
        public override string ToString() { return Text; }
    }

    [Serializable]
    public class Annotation
    {
        public LocalizableString DisplayName { get; set; }
        public LocalizableString Description { get; set; }
    }

    /// <summary>A single setting a rule can refer to by its logical name.</summary>
    [Serializable]
    public class SimpleSetting
    {
        protected SimpleSetting(ConfigurationItemSettingSourceType sourceType, DataType dataType)
        {
            LogicalName = GetType().Name + "_" + Guid.NewGuid().ToString();
            SourceType = sourceType;
            SettingDataType = dataType;
            Annotation = new Annotation();
        }

        public string LogicalName { get; set; }
        public DataType SettingDataType { get; set; }
        public ConfigurationItemSettingSourceType SourceType { get; set; }
        public Annotation Annotation { get; set; }
    }

    [Serializable]
    public class FileOrFolder : SimpleSetting
    {
        public FileOrFolder(ConfigurationItemPartType fileOrFolderType, ConfigurationItem parent)
            : base(fileOrFolderType == ConfigurationItemPartType.Folder ? ConfigurationItemSettingSourceType.Folder : ConfigurationItemSettingSourceType.File, DataType.String)
        {
            FileOrFolderType = fileOrFolderType;
        }

        public ConfigurationItemPartType FileOrFolderType { get; set; }
        public string FileOrFolderName { get; set; }
        public string Path { get; set; }
    }

    [Serializable]
    public class RegistrySetting : SimpleSetting
    {
        public RegistrySetting(ConfigurationItem parent) : base(ConfigurationItemSettingSourceType.Registry, DataType.String) { }

        public RegistryRootKey RootKey { get; set; }
        public string Key { get; set; }
        public string ValueName { get; set; }
        public bool Is64Bit { get; set; }
        public bool CreateMissingPath { get; set; }
    }

    [Serializable]
    public class ComplexSetting
    {
        public ComplexSetting() { ChildSimpleSettings = new CustomCollection<SimpleSetting>(); }
        public CustomCollection<SimpleSetting> ChildSimpleSettings { get; private set; }
    }

    [Serializable]
    public class ConfigurationItem
    {
        public ConfigurationItem() { Settings = new ComplexSetting(); }
        public ComplexSetting Settings { get; private set; }
    }
}

namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators
{
    /// <summary>An expression operator, compared by name.</summary>
    [Serializable]
    public class ExpressionOperator
    {
        public static readonly ExpressionOperator IsEquals = new ExpressionOperator { Name = "Equals" };
        public static readonly ExpressionOperator NotEquals = new ExpressionOperator { Name = "NotEquals" };
        public static readonly ExpressionOperator GreaterThan = new ExpressionOperator { Name = "GreaterThan" };
        public static readonly ExpressionOperator LessThan = new ExpressionOperator { Name = "LessThan" };
        public static readonly ExpressionOperator OneOf = new ExpressionOperator { Name = "OneOf" };
        public static readonly ExpressionOperator NoneOf = new ExpressionOperator { Name = "NoneOf" };
        public static readonly ExpressionOperator And = new ExpressionOperator { Name = "And" };

        public string Name { get; set; }

        public override string ToString() { return Name; }
        public override bool Equals(object obj) { ExpressionOperator o = obj as ExpressionOperator; return o != null && string.Equals(o.Name, Name, StringComparison.OrdinalIgnoreCase); }
        public override int GetHashCode() { return (Name ?? string.Empty).ToLowerInvariant().GetHashCode(); }
        public static bool operator ==(ExpressionOperator a, ExpressionOperator b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(ExpressionOperator a, ExpressionOperator b) { return !(a == b); }
    }
}

namespace Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions
{
    using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

    [Serializable]
    public abstract class ExpressionBase { }

    [Serializable]
    public class ConstantValue : ExpressionBase
    {
        public ConstantValue(string value, DataType dataType)
        {
            Value = value;
            DataType = dataType;
        }

        public string Value { get; private set; }
        public DataType DataType { get; private set; }
    }

    /// <summary>A reference to a setting of the object (scope/name/version) that holds it.</summary>
    [Serializable]
    public class SettingReference : ExpressionBase
    {
        public SettingReference(string authoringScopeId, string logicalName, int version, string settingLogicalName,
            DataType settingDataType, ConfigurationItemSettingSourceType settingSourceType, bool isChangeable)
        {
            AuthoringScopeId = authoringScopeId;
            LogicalName = logicalName;
            Version = version;
            SettingLogicalName = settingLogicalName;
            SettingDataType = settingDataType;
            SettingSourceType = settingSourceType;
            IsChangeable = isChangeable;
        }

        public string AuthoringScopeId { get; private set; }
        public string LogicalName { get; private set; }
        public int Version { get; private set; }
        public string SettingLogicalName { get; private set; }
        public DataType SettingDataType { get; private set; }
        public ConfigurationItemSettingSourceType SettingSourceType { get; private set; }
        public bool IsChangeable { get; private set; }
        public ConfigurationItemSettingMethodType MethodType { get; set; }
    }

    /// <summary>A reference to a setting of a global condition.</summary>
    [Serializable]
    public class GlobalSettingReference : ExpressionBase
    {
        public GlobalSettingReference(string authoringScopeId, string logicalName, DataType settingDataType,
            string settingLogicalName, ConfigurationItemSettingSourceType settingSourceType)
        {
            AuthoringScopeId = authoringScopeId;
            LogicalName = logicalName;
            SettingDataType = settingDataType;
            SettingLogicalName = settingLogicalName;
            SettingSourceType = settingSourceType;
        }

        public string AuthoringScopeId { get; private set; }
        public string LogicalName { get; private set; }
        public DataType SettingDataType { get; private set; }
        public string SettingLogicalName { get; private set; }
        public ConfigurationItemSettingSourceType SettingSourceType { get; private set; }
        public ConfigurationItemSettingMethodType MethodType { get; set; }
    }

    [Serializable]
    public class Expression : ExpressionBase
    {
        public Expression(ExpressionOperator op, CustomCollection<ExpressionBase> operands)
        {
            Operator = op;
            Operands = operands;
        }

        public ExpressionOperator Operator { get; private set; }
        public CustomCollection<ExpressionBase> Operands { get; private set; }
    }

    /// <summary>One operating-system platform rule, named by its platform ID.</summary>
    [Serializable]
    public class RuleExpression : ExpressionBase
    {
        public RuleExpression(string ruleId) { RuleId = ruleId; }
        public string RuleId { get; private set; }
    }

    [Serializable]
    public class OperatingSystemExpression : ExpressionBase
    {
        public OperatingSystemExpression(ExpressionOperator op, CustomCollection<RuleExpression> operands)
        {
            Operator = op;
            Operands = operands;
        }

        public ExpressionOperator Operator { get; private set; }
        public CustomCollection<RuleExpression> Operands { get; private set; }
    }

    public enum DeploymentTypeDesiredState { Required, NotPresent }

    /// <summary>Names another application's deployment type and the state it must be in.</summary>
    [Serializable]
    public class DeploymentTypeIntentExpression : ExpressionBase
    {
        public DeploymentTypeIntentExpression(string applicationAuthoringScopeId, string applicationLogicalName, int applicationRevision,
            string deploymentTypeAuthoringScopeId, string deploymentTypeLogicalName, int deploymentTypeRevision,
            DeploymentTypeDesiredState desiredState, bool enforceDesiredState)
        {
            ApplicationAuthoringScopeId = applicationAuthoringScopeId;
            ApplicationLogicalName = applicationLogicalName;
            ApplicationRevision = applicationRevision;
            DeploymentTypeAuthoringScopeId = deploymentTypeAuthoringScopeId;
            DeploymentTypeLogicalName = deploymentTypeLogicalName;
            DeploymentTypeRevision = deploymentTypeRevision;
            DesiredState = desiredState;
            EnforceDesiredState = enforceDesiredState;
        }

        public string ApplicationAuthoringScopeId { get; private set; }
        public string ApplicationLogicalName { get; private set; }
        public int ApplicationRevision { get; private set; }
        public string DeploymentTypeAuthoringScopeId { get; private set; }
        public string DeploymentTypeLogicalName { get; private set; }
        public int DeploymentTypeRevision { get; private set; }
        public DeploymentTypeDesiredState DesiredState { get; private set; }
        public bool EnforceDesiredState { get; private set; }
    }

    [Serializable]
    public class DeploymentTypeExpression : ExpressionBase
    {
        public DeploymentTypeExpression(ExpressionOperator op, CustomCollection<DeploymentTypeIntentExpression> operands)
        {
            Operator = op;
            Operands = operands;
        }

        public ExpressionOperator Operator { get; private set; }
        public CustomCollection<DeploymentTypeIntentExpression> Operands { get; private set; }
    }
}

namespace Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules
{
    using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
    using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;

    [Serializable]
    public class Rule
    {
        public Rule(string id, NoncomplianceSeverity severity, Annotation annotation, ExpressionBase expression)
        {
            Id = id;
            Name = id;
            Severity = severity;
            Annotation = annotation ?? new Annotation { DisplayName = new LocalizableString("DisplayName") { Text = id }, Description = new LocalizableString("Description") };
            Expression = expression;
        }

        public string Id { get; private set; }
        public string Name { get; set; }
        public NoncomplianceSeverity Severity { get; set; }
        public Annotation Annotation { get; set; }
        public ExpressionBase Expression { get; private set; }
    }

    [Serializable]
    public class DeploymentTypeRule : Rule
    {
        public DeploymentTypeRule(string id, NoncomplianceSeverity severity, Annotation annotation, DeploymentTypeExpression expression)
            : base(id, severity, annotation, expression) { }

        public DeploymentTypeRule(NoncomplianceSeverity severity, Annotation annotation, DeploymentTypeIntentExpression expression)
            : base("DeploymentTypeRule_" + Guid.NewGuid().ToString(), severity, annotation, expression) { }
    }
}

namespace DcmObjectModel
{
    // The portal imports this namespace without calling any type of it.
    internal static class NamespaceMarker { }
}
