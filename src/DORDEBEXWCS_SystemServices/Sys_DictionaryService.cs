/*
 * Loads enabled dictionaries by number for the front end, each with its items attached as a list
 * of label and value objects.
 */
using Microsoft.EntityFrameworkCore;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_DTO.System;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model.Models;

namespace DORDEBEXWCS_SystemServices
{
    public class Sys_DictionaryService : ServiceBase<Sys_Dictionary>, ISys_DictionaryService
    {
        public Sys_DictionaryService(WCSDbContext db) : base(db)
        {
        }

        public List<VueDictionaryDTO> GetVueDictionary(string[] dicNos)
        {
            // Numbers that match no enabled dictionary are simply absent. Listing a number twice
            // still yields one entry, because the query runs over dictionary rows.
            List<Sys_Dictionary> dictionaries = Set.AsNoTracking().Where(x => dicNos.Contains(x.DicNo) && x.Enable == 1).ToList();
            List<int> dicIds = dictionaries.Select(x => x.DicId).ToList();
            // One query fetches the items for all found dictionaries, sorted by OrderNo; the
            // per-dictionary filter below keeps that order.
            List<Sys_DictionaryList> items = Db.Set<Sys_DictionaryList>().AsNoTracking().Where(x => dicIds.Contains(x.DicId)).OrderBy(x => x.OrderNo).ToList();
            return dictionaries.Select(x => new VueDictionaryDTO
            {
                DicNo = x.DicNo,
                Config = x.Config,
                Data = items.Where(i => i.DicId == x.DicId).Select(i => new { label = i.DicValue, value = i.DicName }).ToList()
            }).ToList();
        }
    }
}
