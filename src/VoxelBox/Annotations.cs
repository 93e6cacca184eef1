/*
 * Declares attribute classes that only mark code elements or store the strings and flag passed to
 * their constructors. None has behaviour of its own, and nothing in this code reads them. Each
 * AttributeUsage setting limits which elements the attribute may decorate and whether it may
 * repeat there.
 */
namespace VoxelBox.Annotations
{
    using System;

    [AttributeUsage (AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class AspDataFieldAttribute : Attribute {}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class AspDataFieldsAttribute : Attribute {}
	
	[AttributeUsage (AttributeTargets.Property)]
	public sealed class AspMethodPropertyAttribute : Attribute {}
	
	/// <summary>
	/// AllowMultiple lets one class carry several of these, each naming one attribute string.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class AspRequiredAttributeAttribute : Attribute
	{
		public string Attribute { get; private set; }

		/// <summary>
		/// NotNull only marks the parameter. No check runs, so a null argument is stored as given.
		/// </summary>
		public AspRequiredAttributeAttribute ([NotNull] string attribute)
		{
			Attribute = attribute;
		}
	}

    [AttributeUsage (AttributeTargets.Property)]
	public sealed class AspTypePropertyAttribute : Attribute
	{
		/// <summary>
		/// The flag is stored as given, and the private setter fixes it after construction.
		/// </summary>
		public bool CreateConstructorReferences { get; private set; }
		
		public AspTypePropertyAttribute (bool createConstructorReferences)
		{
			CreateConstructorReferences = createConstructorReferences;
		}
	}
	
	/// <summary>
	/// Assembly-level and repeatable, so an assembly can list several names with one attribute
	/// each.
	/// </summary>
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class RazorImportNamespaceAttribute : Attribute
	{
		public string Name { get; private set; }

		public RazorImportNamespaceAttribute (string name)
		{
			Name = name;
		}
	}

	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class RazorInjectionAttribute : Attribute
	{
		public string Type { get; private set; }
		public string FieldName { get; private set; }

		/// <summary>
		/// Both strings are stored unvalidated. The type comes first, then the field name.
		/// </summary>
		public RazorInjectionAttribute (string type, string fieldName)
		{
			Type = type;
			FieldName = fieldName;
		}
	}

	[AttributeUsage (AttributeTargets.Method)]
	public sealed class RazorHelperCommonAttribute : Attribute {}

	[AttributeUsage (AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : Attribute { }

    [AttributeUsage (AttributeTargets.Method)]
	public sealed class RazorWriteLiteralMethodAttribute : Attribute {}

	[AttributeUsage (AttributeTargets.Method)]
	public sealed class RazorWriteMethodAttribute : Attribute { }

	[AttributeUsage (AttributeTargets.Parameter)]
	public sealed class RazorWriteMethodParameterAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class NoReorder : Attribute { }

    /// <summary>
    /// NotNull is itself applied to the constructor parameter of AspRequiredAttributeAttribute
    /// above.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class NotNullAttribute : Attribute { }
}
