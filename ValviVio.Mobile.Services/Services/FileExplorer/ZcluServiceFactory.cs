/*
 * Creates ZcluService instances through its static Generate, so callers can depend on the factory
 * interface.
 */
using System.IO;

namespace ValviVio.Mobile.Services.Services.FileExplorer
{
	public class ZcluServiceFactory : IZcluServiceFactory
	{
		public IZcluService Generate(IFileExplorerService fileExplorerService, Stream zcluStream)
		{
			return ZcluService.Generate(fileExplorerService, zcluStream);
		}
	}
}
