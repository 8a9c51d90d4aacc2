/*
 * Contract that builds a list of BAES addressing items from a file abstraction.
 */
using ValviVio.Mobile.Services.Services.FileExplorer;
using System.Collections.Generic;

namespace ValviVio.Mobile.Services.Services.BAES
{
    public interface ILVS2FileReaderService
    {
        List<BAESAdressingItemModel> GetBAESAdressingItemsFromFile(IFileDataAbstraction fileData);
    }
}
