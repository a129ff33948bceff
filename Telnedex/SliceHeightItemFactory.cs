/*
 * Builds an observable list with one SliceHeightItem per valid height, in the collection's
 * enumeration order, and marks each item whose height exactly equals the default.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Telnedex {
    public static class SliceHeightItemFactory {
        public static System.Collections.ObjectModel.ObservableCollection<SliceHeightItem> CreateSliceHeightList(ICollection<float> validSliceHeights, 
                                                                                 float defaultSliceHeight,
                                                                                 out SliceHeightItem defaultSliceHeightItem) {
            ObservableCollection<SliceHeightItem> result = new ObservableCollection<SliceHeightItem>();
            // The out value must be assigned before the loop, and it stays null when no height
            // matches.
            defaultSliceHeightItem = null;

            foreach (float curHeight in validSliceHeights) {
                SliceHeightItem item = new SliceHeightItem(curHeight, false);

                // Exact float equality. If the default height appears twice, both items are
                // flagged, and the out value is the last match.
                if (curHeight == defaultSliceHeight) {
                    defaultSliceHeightItem = item;
                    item.IsDefault = true;
                }

                result.Add(item);
            }

            return result;
        }
    }
}
