using System.Collections.Generic;

namespace ValviVio.Mobile.Services.Services.BAES
{
    /// <summary>
    /// Holds the last imported addressing list; the list is stored by reference, not copied.
    /// </summary>
    public class BaesContext : IBaesContext
    {
        public List<BAESAdressingItemModel> BAESAdressingItemModels { get; private set; }

        public void SetBAESAdressingItemModels(List<BAESAdressingItemModel> items)
        {
            BAESAdressingItemModels = items;
        }
    }
}
