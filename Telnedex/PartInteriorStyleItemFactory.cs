using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GartaDex.GlobalResources;

namespace Telnedex
{
	/// <summary>
	/// Maps each PartInteriorStyles value to its display item. A style missing from the lookup
	/// below cannot be offered by any printer gender.
	/// </summary>
	public static class PartInteriorStyleItemFactory
	{
		

		// only allow interior styles that are mapped in the dictionary below
		private static Dictionary<PartInteriorStyles, PartInteriorStyleItem> partInteriorStylesLookup = new Dictionary<PartInteriorStyles, PartInteriorStyleItem>
		{
			// IMPORTANT READ ME!
			// Keep this sorted alphabetically by PartInteriorStyle string to make it easier to maintain
			// Default - NONE of the below styles is marked as default it is set by an Telnedex.PrinterGender
			{ PartInteriorStyles.doublesparse,	new PartInteriorStyleItem(PartInteriorStyles.doublesparse, Resources.PIS_DoubleDense,		Resources.PIS_DoubleDense_Text,		new Uri("pack://application:,,,/GartaDex;Component/Images/PartInteriorStyles/PartInteriorStyle-doublesparse-192.png"),	false)	},
			{ PartInteriorStyles.semisparse,		new PartInteriorStyleItem(PartInteriorStyles.semisparse, Resources.PIS_HighDensity,			Resources.PIS_HighDensity_Text,		new Uri("pack://application:,,,/GartaDex;Component/Images/PartInteriorStyles/PartInteriorStyle-semisparse-192.png"),		false)	},
			{ PartInteriorStyles.solid,					new PartInteriorStyleItem(PartInteriorStyles.solid, Resources.PIS_Solid,								Resources.PIS_Solid_Text,					new Uri("pack://application:,,,/GartaDex;Component/Images/PartInteriorStyles/PartInteriorStyle-solid-192.png"),					false)	},
			{ PartInteriorStyles.sparse,				new PartInteriorStyleItem(PartInteriorStyles.sparse, Resources.PIS_LowDensity,				Resources.PIS_LowDensity_Text,		new Uri("pack://application:,,,/GartaDex;Component/Images/PartInteriorStyles/PartInteriorStyle-sparse-192.png"),			false)	},
			{ PartInteriorStyles.wide,					new PartInteriorStyleItem(PartInteriorStyles.wide, Resources.PIS_DoubleWide,					Resources.PIS_DoubleWide_Text,		new Uri("pack://application:,,,/GartaDex;Component/Images/PartInteriorStyles/PartInteriorStyle-wide-192.png"),				false)	},
			{ PartInteriorStyles.widehigh,			new PartInteriorStyleItem(PartInteriorStyles.widehigh, Resources.PIS_DoubleHigh,				Resources.PIS_DoubleHigh_Text,		new Uri("pack://application:,,,/GartaDex;Component/Images/PartInteriorStyles/PartInteriorStyle-widehigh-192.png"),				false)	},
			{ PartInteriorStyles.polyjet,				new PartInteriorStyleItem(PartInteriorStyles.polyjet, "PolyJet", "PolyJet interior",									new Uri("pack://application:,,,/GartaDex;Component/Images/PartInteriorStyles/PartInteriorStyle-solid-192.png"),				false)	},
		};

		/// <summary>
		/// This method is used to construct an ObservableCollection<PartInteriorStyleItem> and to determine the default
		/// as well.
		/// </summary>
		/// <param name="validPartInteriorStyles"></param>
		/// <param name="defaultPartInteriorStyle"></param>
		/// <param name="defaultPartInteriorStyleItem"></param>
		/// <returns></returns>
		public static ObservableCollection<PartInteriorStyleItem> CreatePartInteriorStyleList(IDictionary<PartInteriorStyles, string> validPartInteriorStyles, PartInteriorStyles defaultPartInteriorStyle, out PartInteriorStyleItem defaultPartInteriorStyleItem)
		{
			// Items appear in the order the caller's dictionary enumerates them. The string values
			// in that dictionary are never read; only the keys matter.
			var items = new ObservableCollection<PartInteriorStyleItem>();
			// This stays null, and no item is flagged, when the requested default is not among the
			// keys.
			defaultPartInteriorStyleItem = null;
			foreach (KeyValuePair<PartInteriorStyles, string> kvp in validPartInteriorStyles)
			{
				// only add those that are known here
				if (partInteriorStylesLookup.ContainsKey(kvp.Key))
				{
					// make a copy of the clone so we don't set the shared instance to a potentially incorrect default state later, etc.
					var item = (PartInteriorStyleItem) partInteriorStylesLookup[kvp.Key].Clone();
					// Each call returns fresh copies, so two genders never share an item or its
					// IsDefault flag.
					items.Add(item);
					// if it's the default one set it to be the default and retain a handle to it for use by the calling method
					// later when the DefaultPartInteriorStyle needs to be set for a given PrinterGender
					if (kvp.Key == defaultPartInteriorStyle)
					{
						defaultPartInteriorStyleItem = item;
						item.IsDefault = true;
					}
				}
				else
				{
					// One unknown key aborts the whole list. Items already built are discarded and
					// the out value is not usable.
					throw new Exception(string.Format("Unrecognized Part Interior style {0}", kvp.Key.ToString()));
				}
			}
			return items;
		}
	}
}
