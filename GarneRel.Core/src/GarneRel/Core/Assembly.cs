using System;
using System.Reflection;

namespace GarneRel.Core
{
	///<summary>
	///Provides way to work with assembly information
	///</summary>
	public class Assembly
	{
		#region Variables
		/// <summary>
		/// Flags for assembly version formatting
		/// </summary>
		[Flags()] public enum VersionFormat 	{Major = 0x0001,
				Minor   = 0x0002, 
				Patch   = 0x0004, 
				Comment = 0x0008, 
				All     = Major|Minor|Patch|Comment}

		/// <summary>
		/// Assembly object for assembly informations
		/// </summary>
		private static System.Reflection.Assembly m_AssInfo = 
			System.Reflection.Assembly.GetExecutingAssembly();
		


		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="Assembly"/> class.
		/// </summary>
		public Assembly()
		{

		}
		#endregion


		#region Functions

		///<summary>
		///Returns company name for assembly
		///</summary>
		///<returns>String with company</returns>
		public static string Company()
		{
			// Indexing [0] throws when the attribute is absent; the same holds for the other
			// attribute getters.
			AssemblyCompanyAttribute acAttributes = 
				(AssemblyCompanyAttribute)m_AssInfo.GetCustomAttributes( typeof( AssemblyCompanyAttribute ), 
														false )[0];
				return acAttributes.Company.ToString();			
		}

		///<summary>
		///Returns copyright for assembly
		///</summary>
		///<returns>String with copyright</returns>
		public static string Copyright()
		{
			AssemblyCopyrightAttribute acAttributes = 
				(AssemblyCopyrightAttribute)m_AssInfo.GetCustomAttributes( typeof( AssemblyCopyrightAttribute ), 
				false )[0];
			return acAttributes.Copyright.ToString();			
		}

		///<summary>
		///Returns description for assembly
		///</summary>
		///<returns>String with description</returns>
		public static string Description()
		{
			AssemblyDescriptionAttribute dcAttributes = 
				(AssemblyDescriptionAttribute)m_AssInfo.GetCustomAttributes( typeof( AssemblyDescriptionAttribute ), 
				false )[0];
			return dcAttributes.Description.ToString();			
		}

		///<summary>
		///Returns product name for assembly
		///</summary>
		///<returns>String with product name</returns>
		public static string Product()
		{
			AssemblyProductAttribute apAttributes = 
				(AssemblyProductAttribute)m_AssInfo.GetCustomAttributes( typeof( AssemblyProductAttribute ), 
				false )[0];
			return apAttributes.Product.ToString();			
		}

		///<summary>
		///Returns title for assembly
		///</summary>
		///<returns>String with title</returns>
		public static string Title()
		{
			AssemblyTitleAttribute taAttributes = 
				(AssemblyTitleAttribute)m_AssInfo.GetCustomAttributes( typeof( AssemblyTitleAttribute ), 
				false )[0];
			return taAttributes.Title.ToString();			
		}


		///<summary>
		///Returns version for assembly
		///</summary>
		///<returns>String with version</returns>
		public static string Version()
		{
			return m_AssInfo.GetName().Version.ToString();
		}	

		///<summary>
		///Formats a version string
		///</summary>
		///<param name="version">Version as a string</param>
		///<param name="format">Format type</param>
		///<returns>Information formatted with chosen format</returns>
		public static string FormatVersion(string version, VersionFormat format)
		{			
			string value = "";
			string[] strValue = version.Split(".".ToCharArray());
			if((format & VersionFormat.Major) == VersionFormat.Major)
			{
				value = value + strValue[0];
			}	
			if((format & VersionFormat.Minor) == VersionFormat.Minor)
			{
				if(value != "")
					value = value + ".";
				value = value + strValue[1];
			}	
			if((format & VersionFormat.Patch) == VersionFormat.Patch)
			{
				if(value != "")
					value = value + ".";
				value = value + strValue[2];
			}	
			if((format & VersionFormat.Comment) == VersionFormat.Comment)
			{
				if(strValue.Length > 3)
				{
					if(value != "")
						value = value + ".";
					value = value + strValue[3];
				}
			}
			return value;
		}


		#endregion
	}
}
