/*
 * Holds a list of BAES addressing items, read through a property and replaced through a setter
 * method.
 */
using System.Collections.Generic;

namespace ValviVio.Mobile.Services.Services.BAES
{
    public interface IBaesContext
    {
        List<BAESAdressingItemModel> BAESAdressingItemModels { get; }

        void SetBAESAdressingItemModels(List<BAESAdressingItemModel> items);
    }
}
