/*
 * Describes one support style for display: its type, name, description, image and default flag.
 * ToString shows the name, and Clone gives a copy whose IsDefault can be set separately.
 */
using System;

namespace Telnedex
{
	/// <summary>
	/// Encapsulates the metadata of a supports type.
	/// </summary>
	public class SupportStyleItem : ICloneable
	{
		#region Constructors

		public SupportStyleItem(SupportTypes supportType, string name, string description, Uri image, bool isDefault = false)
		{
			this.SupportType = supportType;
			this.Name = name;
			this.Description = description;
			this.Image = image;
			this.IsDefault = isDefault;
		}
		#endregion

		#region Methods
		public override string ToString()
		{
			return this.Name;
		}
		#endregion


		#region PublicProperties
		public string Description { get; set; }
		public Uri Image { get; set; }
		public bool IsDefault { get; set; }
		public string Name { get; set; }
		public SupportTypes SupportType { get; set; }
		#endregion

		#region ICloneable Methods

		/// <summary>
		/// MemberwiseClone is shallow: the strings and the Uri are shared references, while
		/// IsDefault and SupportType are copied by value.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		#endregion
	}
}
