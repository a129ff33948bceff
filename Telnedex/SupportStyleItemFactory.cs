/*
 * Builds support style lists for the UI by cloning entries of a fixed static lookup keyed by
 * SupportTypes, so each call gets its own items and can mark one as default on those items rather
 * than on the shared lookup entries. Only the keys of the supplied dictionary are used; its string
 * values are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telnedex
{
    public static class SupportStyleItemFactory
    {
        /// <summary>
        /// create a list of supports for UI consumption
        /// </summary>
        /// <param name="validSupportStyles"></param>
        /// <param name="defaultSupportType"></param>
        /// <param name="defaultSupportStyleItem"></param>
        /// <returns></returns>
        public static ObservableCollection<SupportStyleItem> CreateSupportStyleList(IDictionary<SupportTypes, string> validSupportStyles, SupportTypes defaultSupportType, out SupportStyleItem defaultSupportStyleItem)
        {
            ObservableCollection<SupportStyleItem> list = new ObservableCollection<SupportStyleItem>();
            // Stays null when defaultSupportType is not among the dictionary's keys, and then no
            // item in the list has IsDefault set by this method.
            defaultSupportStyleItem = null;
            SupportStyleItem item;
            // Items are added in the dictionary's enumeration order, so the order of the returned
            // collection follows whatever order that dictionary yields.
            foreach (var kvp in validSupportStyles)
            {
                // A key missing from the lookup aborts the whole call with an exception, so the
                // caller never receives a partial list or a default item.
                if (supportStylesLookup.ContainsKey(kvp.Key))
                {
                    // is valid support style
                    item = (SupportStyleItem)supportStylesLookup[kvp.Key].Clone();
                    // The clone is what gets added and flagged, so the template held in
                    // supportStylesLookup is not the object whose IsDefault is set here.
                    list.Add(item);
                    if (kvp.Key == defaultSupportType)
                    {
                        defaultSupportStyleItem = item;
                        item.IsDefault = true;
                    }
                }
                else throw new Exception(string.Format("Unrecognized Support style {0}", kvp.Key.ToString()));
            }

            return list;
        }

        /// <summary>
        /// Six fixed templates; four take their title and text from resources, while convex and
        /// fullcure use literal strings, and fullcure reuses the Basic image. The pack URIs point
        /// at images in the GartaDex assembly.
        /// </summary>
        static Dictionary<SupportTypes, SupportStyleItem> supportStylesLookup = new Dictionary<SupportTypes, SupportStyleItem>()
        {  
            { SupportTypes.basic, 		new SupportStyleItem(SupportTypes.basic, GartaDex.GlobalResources.Resources.SSI_Basic, 	    GartaDex.GlobalResources.Resources.SSI_Basic_Text, 	  	new Uri("pack://application:,,,/GartaDex;Component/Images/SupportStyles/SupportStyle-Basic-192.png"))	},
            { SupportTypes.sparse, 		new SupportStyleItem(SupportTypes.sparse, GartaDex.GlobalResources.Resources.SSI_Sparse, 	    GartaDex.GlobalResources.Resources.SSI_Sparse_Text, 	new Uri("pack://application:,,,/GartaDex;Component/Images/SupportStyles/SupportStyle-Sparse-192.png"))	},
            { SupportTypes.surround,	new SupportStyleItem(SupportTypes.surround, GartaDex.GlobalResources.Resources.SSI_Surround,    GartaDex.GlobalResources.Resources.SSI_Surround_Text,	new Uri("pack://application:,,,/GartaDex;Component/Images/SupportStyles/SupportStyle-Surround-192.png"))	},
            { SupportTypes.breakaway,	new SupportStyleItem(SupportTypes.breakaway, GartaDex.GlobalResources.Resources.SSI_Breakaway, GartaDex.GlobalResources.Resources.SSI_Breakaway_Text, new Uri("pack://application:,,,/GartaDex;Component/Images/SupportStyles/SupportStyle-Breakaway-192.png"))	},
            { SupportTypes.convex,	    new SupportStyleItem(SupportTypes.convex, "SMART", GartaDex.GlobalResources.Resources.SSI_SMART_Text, new Uri("pack://application:,,,/GartaDex;Component/Images/SupportStyles/SupportStyle-SMART-192.png"))	},
            { SupportTypes.fullcure, new SupportStyleItem(SupportTypes.fullcure, "FullCure", "PolyJet Full Cure", new Uri("pack://application:,,,/GartaDex;Component/Images/SupportStyles/SupportStyle-Basic-192.png"))	},
        };

    }
}
