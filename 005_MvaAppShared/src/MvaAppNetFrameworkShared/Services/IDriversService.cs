using System.Collections.Generic;
using MvaAppNetFrameworkShared.Models;

namespace MvaAppNetFrameworkShared.Services
{
    public interface IDriversService
    {
        /// <summary>
        /// The third-party driver packages in the driver store.
        /// </summary>
        IEnumerable<Driver> GetDrivers();
    }
}
