/*
 * Serves HTTP POST endpoints under api/DeviceProtocol for Dt_DeviceProtocol records. It adds to
 * the generic controller behaviour inherited from ApiBaseController. GetImportData forwards
 * uploaded files to the injected IDeviceProtocolService and returns its WebResponseContent
 * unchanged. GetImportData2 and GetImportData3 take no input. Each builds a fixed list of protocol
 * rows in code, one group of rows per station number, pairing a read block with a command block,
 * and then passes every row to the base class's AddData one at a time. The only state shared
 * across requests is the service handed to the base constructor.
 */
using Quartz;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using DORDEBEXWCS_Core.BaseController;
using DORDEBEXWCS_Core.NLogManager;
using DORDEBEXWCS_Core.Enums;
using DORDEBEXWCS_Core;
using Microsoft.AspNetCore.Authorization;
using Newtonsoft.Json;
using DORDEBEXWCS_QuartzJob.Models;
using DORDEBEXWCS_QuartzJob.Service;
using Microsoft.AspNetCore.Http;

namespace SelnoBex.Controllers.QuartzJob
{
    /// <summary>
    /// Attribute routing puts every action at api/DeviceProtocol/&lt;action route&gt;.
    /// ApiController enables the framework's automatic binding inference and model-state checks for
    /// these actions.
    /// </summary>
    [Route("api/DeviceProtocol")]
    [ApiController]
    public class DeviceProtocolController : ApiBaseController<IDeviceProtocolService, Dt_DeviceProtocol>
    {
        /// <summary>
        /// The service arrives through dependency injection and goes straight to ApiBaseController.
        /// That is where the Service property used below and the AddData helper come from.
        /// </summary>
        public DeviceProtocolController(IDeviceProtocolService service)
            : base(service)
        {
        }

        /// <summary>
        /// The List&lt;IFormFile&gt; parameter is bound from the multipart form files whose field
        /// name matches fileInput. If no files are sent, the list the service receives can be
        /// empty.
        /// </summary>
        [HttpPost, Route("GetImportData")]
        public WebResponseContent GetImportData(List<IFormFile> fileInput)
        {
            // This action does no validation or parsing of its own. Whatever content, success flag
            // or message the service puts in WebResponseContent is what the caller gets back.
            return Service.GetImportData(fileInput);
        }

        /// <summary>
        /// Generates protocol rows for DeviceId 1002 across 17 stations. The first loop gives 8
        /// DB500 rows per station with type ReadDeviceCommand, 136 in all. The second loop gives 6
        /// DB501 rows per station with type DeviceCommand, 102 in all. That makes 238 rows, all
        /// handed to AddData. The method returns void, so a successful call yields no response body
        /// describing what was added.
        /// </summary>
        [HttpPost, Route("GetImportData2")]
        public void GetImportData2()
        {
            try
            {
                // All rows are built first and added only afterwards. A failure while building the
                // list therefore happens before any AddData call is made.
                List<Dt_DeviceProtocol> list = new List<Dt_DeviceProtocol>();
                // The loop runs j from 0 through 16 inclusive, which is 17 passes. j has two uses:
                // it multiplies into each row's offset to pick the station's slot, and it selects
                // the num value that forms the station's child code.
                for (int j = 0; j <= 16; j++)
                {
                    // num stays 0 only when j is 0, which gives DeviceChildCode "1010". Every
                    // other j from 1 to 16 is matched by exactly one branch below.
                    int num = 0;
                    // The chain maps j to num, and the child code is 1010 + num. For example, j=1
                    // gives num=3 and code "1013", j=6 gives 20 and "1030", and j=16 gives 74 and
                    // "1084". The child codes are therefore not consecutive, even though the
                    // offsets step evenly with j.
                    if (j == 1)
                    {
                        num = 3;
                    }
                    else if (j == 2)
                    {
                        num = 4;
                    }
                    else if (j == 3)
                    {
                        num = 10;
                    }
                    else if (j == 4)
                    {
                        num = 13;
                    }
                    else if (j == 5)
                    {
                        num = 14;
                    }
                    else if (j == 6)
                    {
                        num = 20;
                    }
                    else if (j == 7)
                    {
                        num = 23;
                    }
                    else if (j == 8)
                    {
                        num = 24;
                    }
                    else if (j == 9)
                    {
                        num = 30;
                    }
                    else if (j == 10)
                    {
                        num = 33;
                    }
                    else if (j == 11)
                    {
                        num = 34;
                    }
                    else if (j == 12)
                    {
                        num = 50;
                    }
                    else if (j == 13)
                    {
                        num = 51;
                    }
                    else if (j == 14)
                    {
                        num = 60;
                    }
                    else if (j == 15)
                    {
                        num = 70;
                    }
                    else if (j == 16)
                    {
                        num = 74;
                    }
                    // In DB500 each station owns a 30-wide slot starting at 30*j. For example, j=2
                    // puts StationFree at offset 60 and j=16 puts it at 480. This row uses the
                    // slot's whole-number base, with no fractional part.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB500",
                        DeviceProOffset = 0 + (30 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "StationFree",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "空闲状态",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // DeviceProOffset is decimal. The 0.1m literal forces decimal arithmetic, so
                    // for j=2 the value is 60.1. The fractional part lets several bool rows share
                    // one whole-number base offset and still have distinct values.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB500",
                        DeviceProOffset = 0.1m + (30 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "HandShake",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "申请",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // The Online row at .7 is added before the .2 and .3 rows. List order, and
                    // therefore the order of AddData calls, does not follow offset order within a
                    // slot.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB500",
                        DeviceProOffset = 0.7m + (30 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Online",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "0出库 1脱机入库",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // Request1 and Request2 take the .2 and .3 positions on the same whole-number
                    // base as StationFree, HandShake and Online. For j=0 that gives five bool rows
                    // at offsets 0, 0.1, 0.7, 0.2 and 0.3.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB500",
                        DeviceProOffset = 0.2m + (30 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Request1",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "备用1",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB500",
                        DeviceProOffset = 0.3m + (30 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Request2",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "备用2",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // The first int row in the slot sits at 24 + 30*j. For j=16 that is offset
                    // 504, and for j=0 it is offset 24.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB500",
                        DeviceProOffset = 24 + (30 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "Request3",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "备用3",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // Request4 sits two units after Request3, at 26 + 30*j. That keeps it inside
                    // the 30-wide slot, since 26 < 30 for every station.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB500",
                        DeviceProOffset = 26 + (30 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "Request4",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "备用4",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // This is the only DB500 row with DeviceProDataLength above 1. It is a string
                    // of length 20 starting at 2 + 30*j, and the next row in the slot begins at
                    // 24. For j=1 the barcode starts at 32 and Request3 at 54.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB500",
                        DeviceProOffset = 2 + (30 * j),
                        DeviceProDataType = "string",
                        DeviceProParamName = "Barcodest",
                        DeviceProDataLength = 20,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "托盘条码",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                }
                // This loop repeats the same j-to-num mapping as the first loop. That makes the
                // DB501 rows for a given j carry the same DeviceChildCode as its DB500 rows. If
                // the mapping is changed in one loop and not the other, read rows and command rows
                // for a station end up under different child codes.
                for (int j = 0; j <= 16; j++)
                {
                    int num = 0;
                    if (j == 1)
                    {
                        num = 3;
                    }
                    else if (j == 2)
                    {
                        num = 4;
                    }
                    else if (j == 3)
                    {
                        num = 10;
                    }
                    else if (j == 4)
                    {
                        num = 13;
                    }
                    else if (j == 5)
                    {
                        num = 14;
                    }
                    else if (j == 6)
                    {
                        num = 20;
                    }
                    else if (j == 7)
                    {
                        num = 23;
                    }
                    else if (j == 8)
                    {
                        num = 24;
                    }
                    else if (j == 9)
                    {
                        num = 30;
                    }
                    else if (j == 10)
                    {
                        num = 33;
                    }
                    else if (j == 11)
                    {
                        num = 34;
                    }
                    else if (j == 12)
                    {
                        num = 50;
                    }
                    else if (j == 13)
                    {
                        num = 51;
                    }
                    else if (j == 14)
                    {
                        num = 60;
                    }
                    else if (j == 15)
                    {
                        num = 70;
                    }
                    else if (j == 16)
                    {
                        num = 74;
                    }
                    // In DB501 the station stride is 10 instead of 30. HandShake starts at 10*j,
                    // so j=16 gives offset 160. This row's remark text differs from the DB500
                    // HandShake row, although the parameter name is the same.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 0 + (10 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "HandShake",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "反馈信号",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // StationNum is an int at 2 + 10*j. For j=3 (child code "1020") that is offset
                    // 32.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 2 + (10 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "StationNum",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "站台编号",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // Request1 and Request2 are bools at .1 and .2 on the same whole-number base
                    // as HandShake. For j=5 that gives offsets 50.1 and 50.2.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 0.1m + (10 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Request1",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "备用1",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 0.2m + (10 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Request2",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "备用2",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // Request3 and Request4 are ints at 4 and 6 within the 10-wide slot. For the
                    // last station, j=16, they land at 164 and 166, still below the next multiple
                    // of 10.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 4 + (10 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "Request3",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "备用3",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1002,
                        DeviceChildCode = (1010 + num).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 6 + (10 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "Request4",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "备用4",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                }
                // Rows are passed one by one, in list order: all DB500 rows for stations 0..16
                // first, then all DB501 rows. Nothing here looks for rows that already exist, so a
                // repeated call hands the same 238 rows to AddData again.
                foreach (var item in list)
                {
                    // The value returned by AddData is discarded, so any failure it reports
                    // without throwing does not reach the HTTP caller. If AddData throws partway
                    // through, the rows before it in the list have already been passed on.
                    base.AddData(item);
                }
            }
            catch (System.Exception)
            {

                // The bare throw rethrows the caught exception with its original stack trace. The
                // catch block therefore adds no handling beyond what an uncaught exception would
                // give.
                throw;
            }


        }
        /// <summary>
        /// Generates protocol rows for DeviceId 1015 across 20 stations, j=30..49. Each station
        /// gets 15 DB601 ReadDeviceCommand rows (300 in all) and 4 DB501 DeviceCommand rows (80 in
        /// all). That makes 380 rows, all handed to AddData, with no response body.
        /// </summary>
        [HttpPost, Route("GetImportData3")]
        public void GetImportData3()
        {
            try
            {
                // As in GetImportData2, the whole list is built before any AddData call. Both
                // loops and the final add run inside one try block.
                List<Dt_DeviceProtocol> list = new List<Dt_DeviceProtocol>();
                // j runs from 30 to 49 inclusive, which is 20 passes. The child code subtracts 30,
                // so it runs from "2001" to "2020". The offsets use j directly, so DB601 slots
                // start at 46*30 = 1380 and the last one starts at 46*49 = 2254.
                for (int j =30 ; j <= 49; j++)
                {
                    // Each DB601 station slot is 46 wide. CovNO is an int at the slot's start, for
                    // example offset 1380 for child code "2001".
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 0 + (46 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "CovNO",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "站台编号",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // HandShake uses the whole-number offset 2 + 46*j. The following five bool
                    // rows take .1 through .5 on that same base; for j=30 that is 1382 through
                    // 1382.5.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 2 + (46 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "HandShake",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "" ,
                        DeviceProRemark = "握手信号",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // The expression here has different spacing from its neighbours but yields the
                    // same child code, 2001 + j - 30.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 +j-30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 2.1m + (46 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Online",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "1联机 0脱机",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 2.2m + (46 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Free",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "1空闲 0繁忙",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 2.3m + (46 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Goods",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "1有货 0无货",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 2.4m + (46 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Alarm",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "1故障 0正常",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 2.5m + (46 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "Request0",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "备用",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // TaskNo is the first dint row, at 4 + 46*j. The next row starts at 8. Between
                    // int rows in this slot the spacing is 2, except that GoodsType at 14 follows
                    // EndPos at 10.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 4 + (46 * j),
                        DeviceProDataType = "dint",
                        DeviceProParamName = "TaskNo",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "任务号",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // StartPos and EndPos are ints at 8 and 10. For j=31 (child code "2002") they
                    // land at 1434 and 1436.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 8 + (46 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "StartPos",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "起始地址",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 10 + (46 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "EndPos",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "目标地址",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 14 + (46 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "GoodsType",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "货物类型",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // BarCode is a string of length 20 at 18 + 46*j. The next row, Spare1, starts
                    // at 40, which is the same 22-unit gap after the string as in the DB500 layout
                    // above.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 18 + (46 * j),
                        DeviceProDataType = "string",
                        DeviceProParamName = "BarCode",
                        DeviceProDataLength = 20,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "托盘条码",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // Spare1 is an int at 40 + 46*j. For j=49 that is offset 2294.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 40 + (46 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "Spare1",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "码盘工位：当前码盘数量",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // STB at 44 and ACK at 44.1 share one whole-number base near the end of the
                    // 46-wide slot. The next station's CovNO then begins two units later, at
                    // 46*(j+1).
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 44 + (46 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "STB",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "交换申请",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB601",
                        DeviceProOffset = 44.1m + (46 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "ACK",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "ReadDeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "交换申请2",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                }
                // The DB501 rows for DeviceId 1015 use a stride of 20 and the same j range. Slots
                // therefore begin at 20*30 = 600 and the last at 20*49 = 980. Child codes match
                // the DB601 rows for the same j.
                for (int j = 30; j <= 49; j++)
                {
                    // TaskNo is a dint at 4 + 20*j. For child code "2001" that is 604, and for
                    // "2020" it is 984.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j-30).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 4 + (20 * j),
                        DeviceProDataType = "dint",
                        DeviceProParamName = "TaskNo",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "任务号",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // GoodsType is an int at 12 + 20*j. For j=30 that is offset 612.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 12 + (20 * j),
                        DeviceProDataType = "int",
                        DeviceProParamName = "GoodsType",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "货物类型",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    // STB and ACK are bools at 18 and 18.1 of the 20-wide slot. The offset
                    // fraction keeps the two distinct, as in the DB601 block.
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 18 + (20 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "STB",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "交换申请",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                    list.Add(new Dt_DeviceProtocol
                    {
                        DeviceId = 1015,
                        DeviceChildCode = (2001 + j - 30).ToString(),
                        DeviceProDataBlock = "DB501",
                        DeviceProOffset = 18.1m + (20 * j),
                        DeviceProDataType = "bool",
                        DeviceProParamName = "ACK",
                        DeviceProDataLength = 1,
                        DeviceProParamType = "DeviceCommand",
                        DeviceProParamDes = "",
                        DeviceProRemark = "交换申请2",
                        Creater = "admin",
                        CreateDate = System.DateTime.Now
                    });
                }
                // Rows go to AddData in list order: all 300 DB601 rows first, then the 80 DB501
                // rows. As in GetImportData2, nothing checks for existing rows, so calling the
                // endpoint twice hands the same rows over twice.
                foreach (var item in list)
                {
                    // The result of AddData is ignored. An exception from it leaves the rows
                    // already passed in place and skips the rest.
                    base.AddData(item);
                }
            }
            catch (System.Exception)
            {

                // The exception is rethrown unchanged, keeping its original stack trace, so the
                // caller sees the same failure as without the try block.
                throw;
            }


        }
    }
}
