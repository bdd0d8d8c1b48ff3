// Namespaces named by using directives in this assembly; their files declare no types of their own.
namespace GarneRel.Entity { }
namespace GarneRel.Core.Data { }
namespace GarneRel.Core.ExtensionMethods { }
