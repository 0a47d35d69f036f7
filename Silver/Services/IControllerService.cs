/*
 * Contract for reading and writing the records of a solution's business controllers. Reads return
 * SilverBusinessEntity objects for a controller. Writes take a record and report success or
 * failure as a SilverActionResult, with details in Errors. GetLookUpTableAsync returns the rows a
 * lookup property can choose from, as a DataTable.
 */
using System.Data;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;

namespace Silver.Services
{
    /// <summary>
    /// Controllers and their records in the solution's database; Errors holds the errors of the last call.
    /// </summary>
    public interface IControllerService
    {
        Errors Errors { get; }
        SilverBusinessController GetController(string name);
        Task<SilverBusinessEntity> GetNewSbe(SilverBusinessController bc);
        Task<SilverBusinessEntity> GetSbeAsync(SilverBusinessController bc, string key);
        Task<List<SilverBusinessEntity>> GetSbelAsync(SilverBusinessController bc, List<SearchFieldModel> searchFields);
        Task<SilverActionResult> InsertSbeAsync(IBusinessEntity data);
        Task<SilverActionResult> UpdateSbeAsync(IBusinessEntity data);
        Task<SilverActionResult> UpsertSbeAsync(SilverBusinessEntity sbe, bool suppressNotification, bool suppressError);
        Task<SilverActionResult> DeleteSbeAsync(IBusinessEntity data);
        Task<DataTable> GetLookUpTableAsync(IBusinessEntity data, BusinessEntityProperty sbep);
    }
}
