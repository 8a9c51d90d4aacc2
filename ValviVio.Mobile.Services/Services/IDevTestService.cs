/*
 * Contract exposing a root directory path and creating a development folder.
 */
namespace ValviVio.Mobile.Services.Services
{
    public interface IDevTestService
    {
        string RootDirPath { get; }

        void CreateDevFolder();
    }
}
