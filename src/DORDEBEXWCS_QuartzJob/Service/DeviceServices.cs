/*
 * Device data services. The first assembles each device with its protocol rows for startup; the
 * second bulk-imports protocol rows from an uploaded Excel sheet.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using MiniExcelLibs;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_QuartzJob.DTO;
using DORDEBEXWCS_QuartzJob.Models;

namespace DORDEBEXWCS_QuartzJob.Service
{
    public class DeviceInfoService : ServiceBase<Dt_DeviceInfo>
    {
        private readonly IMapper _mapper;
        public DeviceInfoService(WCSDbContext db, IMapper mapper) : base(db)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Uses two whole-table reads instead of one query per device, then groups the protocols in
        /// memory by DeviceId. A device with no protocols gets an empty list. Both reads skip
        /// change tracking, since the rows are only handed out.
        /// </summary>
        public async Task<List<DeviceInfoDTO>> QueryDeviceProInfos()
        {
            List<DeviceInfoDTO> devices = _mapper.Map<List<DeviceInfoDTO>>(await Set.AsNoTracking().ToListAsync());
            List<Dt_DeviceProtocol> protocols = await Db.Set<Dt_DeviceProtocol>().AsNoTracking().ToListAsync();
            devices.ForEach(x => x.ProtocolList = protocols.Where(p => p.DeviceId == x.Id).ToList());
            return devices;
        }
    }

    public interface IDeviceProtocolService : IService<Dt_DeviceProtocol>
    {
        WebResponseContent GetImportData(List<IFormFile> fileInput);
    }

    public class DeviceProtocolService : ServiceBase<Dt_DeviceProtocol>, IDeviceProtocolService
    {
        public DeviceProtocolService(WCSDbContext db) : base(db)
        {
        }

        public WebResponseContent GetImportData(List<IFormFile> fileInput)
        {
            // Only the first file is read; any others in the list are ignored.
            if (fileInput == null || fileInput.Count == 0)
            {
                return WebResponseContent.Instance.Error("请选择要导入的文件");
            }
            using Stream stream = fileInput[0].OpenReadStream();
            // MiniExcel maps sheet columns to Dt_DeviceProtocol properties by header name.
            List<Dt_DeviceProtocol> protocols = stream.Query<Dt_DeviceProtocol>(excelType: ExcelType.XLSX).ToList();
            // Rows are added alongside the existing ones; nothing is replaced or deduplicated.
            Set.AddRange(protocols);
            Db.SaveChanges();
            // The count is the number of rows read from the sheet: a sheet with 12 data rows
            // reports 12.
            return WebResponseContent.Instance.OK($"导入成功{protocols.Count}条");
        }
    }
}
