using System.Threading.Tasks;

namespace LanvoTo.Services
{
    public interface ScanService
    {
        // The scanned text, or null when the scan is cancelled.
        Task<string> ScanAsync();
    }
}
