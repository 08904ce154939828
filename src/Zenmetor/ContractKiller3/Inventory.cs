/*
 * Declares an inventory holding a private list of IInventoryItem.
 */
using System.Collections.Generic;


namespace Zenmetor.ContractKiller3 {

    public class Inventory {

        private List<IInventoryItem> _items;

    }
}
