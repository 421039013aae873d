/*
 * Offline image servicing through DISM: set up logging, mount an image index to a path, open a
 * session on that mount path, add drivers, then close the session and unmount, where commitChanges
 * decides whether the edits are kept.
 */
namespace Interfaces.Dism
{
    public interface IDismApi
    {
        void AddDriver(IDismSession session, string driverPath, bool forceUnsigned);
        void CloseSession(IDismSession session);
        void Initialize(DismLogLevel logLevel, string logFilePath);
        void MountImage(string imageFilePath, string mountPath, uint imageIndex, DismProgressCallback progressCallback);
        IDismSession OpenSession(string mountPath);
        void UnmountImage(string mountPath, bool commitChanges);
        void UnmountImage(string mountPath, bool commitChanges, DismProgressCallback progressCallback);
    }
}
