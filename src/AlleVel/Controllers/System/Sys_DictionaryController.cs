/*
 * Serves dropdown dictionaries for the Vue front end. The public action starts from the
 * dictionaries the dictionary service returns and adds any found in the cache. When at least one
 * requested key is not cached, it builds every key named in the "dics" setting. The private
 * builder turns each known key into label/value pairs by reflection, either over enum members and
 * their Description attributes or over concrete types in the task, communicator or device
 * assembly. Built dictionaries marked SaveCache are written to the cache, so later calls take the
 * cache path. Failures in either method are swallowed and give a partial list or no entry.
 */
using Autofac.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Quartz;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using DORDEBEXWCS_Common.TaskEnum;
using DORDEBEXWCS_Communicator;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseController;
using DORDEBEXWCS_Core.Caches;
using DORDEBEXWCS_Core.Enums;
using DORDEBEXWCS_Core.Helper;
using DORDEBEXWCS_DTO.Enum;
using DORDEBEXWCS_DTO.System;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model;
using DORDEBEXWCS_Model.Models;
using DORDEBEXWCS_QuartzJob;
using DORDEBEXWCS_QuartzJob.DeviceEnum;
using DORDEBEXWCS_Tasks;

namespace AlleVel.Controllers.System
{
    [Route("api/Sys_Dictionary")]
    [ApiController]
    public class Sys_DictionaryController : ApiBaseController<ISys_DictionaryService, Sys_Dictionary>
    {
        /// <summary>
        /// Kept from construction; the actions in this class do not read it.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Holds serialized VueDictionaryDTO JSON keyed by dictionary number; it is read in the
        /// request loop and filled after a rebuild.
        /// </summary>
        private readonly ICacheService _cacheService;
        public Sys_DictionaryController(ISys_DictionaryService service, IHttpContextAccessor httpContextAccessor, ICacheService cacheService)
            : base(service)
        {
            _httpContextAccessor = httpContextAccessor;
            _cacheService = cacheService;
        }

        /// <summary>
        /// 获取Vue字典值
        /// </summary>
        /// <param name="dicNos">参数</param>
        /// <returns>返回Vue字典值</returns>
        [HttpPost, Route("GetVueDictionary"), AllowAnonymous]
        public IActionResult GetVueDictionary([FromBody] string[] dicNos)
        {
            // Runs outside the try, so an exception from the service reaches the caller instead of
            // being swallowed below; its result is the list every later step appends to.
            var vuedicts = Service.GetVueDictionary(dicNos);
            try
            {
                List<string> cacheDicNos = new List<string>();
                // A key counts as served from the cache only if its cached text is non-empty and
                // deserializes to a non-null DTO. Otherwise it stays out of cacheDicNos and counts
                // as missing for the check below.
                foreach (string key in dicNos)
                {
                    string cacheDic = _cacheService.Get(key);
                    if (!string.IsNullOrEmpty(cacheDic))
                    {
                        VueDictionaryDTO dictionaryDTO = JsonConvert.DeserializeObject<VueDictionaryDTO>(cacheDic);
                        if (dictionaryDTO != null)
                        {
                            vuedicts.Add(dictionaryDTO);
                            cacheDicNos.Add(key);
                        }
                    }
                }

                // One missing key is enough to rebuild every configured dictionary, not only the
                // missing ones. For example, dicNos ["taskType","deviceType"] with only taskType
                // cached still rebuilds all keys in "dics" and appends each result, whatever
                // vuedicts already holds.
                if (dicNos.Where(x => !cacheDicNos.Contains(x)).Count() > 0)
                {
                    // Comma-separated list of the dictionary keys the private builder should
                    // produce; if it is empty or absent, nothing is built and only service and
                    // cache results are returned.
                    string framworkdics = AppSettings.Configuration["dics"];
                    if (!string.IsNullOrEmpty(framworkdics))
                    {
                        List<string> dics = framworkdics.Split(',').ToList();
                        foreach (string key in dics)
                        {
                            // The trim lets a setting written as "taskType, deviceType" match the
                            // case labels. A key the builder does not know, or one whose build
                            // fails, returns null and is skipped.
                            var vueDataSourceDTO = GetVueDictionary(key.Trim());
                            if (vueDataSourceDTO != null)
                            {
                                vuedicts.Add(vueDataSourceDTO);
                                // The add happens only once per key and only when the DTO allows
                                // caching. After that, requests for that key are answered in the
                                // cache loop above instead of by reflection. The check and the
                                // stored key use the split text as it stands, not the trimmed one.
                                if (!_cacheService.Exists(key) && vueDataSourceDTO.SaveCache)
                                {
                                    _cacheService.Add(key, UtilConvert.Serialize(vueDataSourceDTO));
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return Json(vuedicts);
        }

        /// <summary>
        /// Builds one dictionary for a known key and returns null for any other key or when
        /// anything inside throws, so the caller can just skip null results. Enum-based cases put
        /// the number in label and the Description text, or the number again if there is none, in
        /// value. Type-based cases use the class name as label.
        /// </summary>
        private VueDictionaryDTO GetVueDictionary(string key)
        {
            VueDictionaryDTO vueDictionaryDTO = null;
            try
            {
                switch (key)
                {
                    // Lists every concrete class in the task assembly that implements the Quartz
                    // IJob interface, using the class name as both label and value.
                    case "jobClassName":
                        var type = typeof(IJob);
                        var dlls = AppContext.BaseDirectory;
                        var tasks = Path.Combine(dlls, "DORDEBEXWCS_Tasks.dll");
                        // Loads the task assembly from the application base folder. A missing file
                        // makes this throw, and the catch then returns null for this key.
                        Assembly taskAssembly = Assembly.LoadFrom(tasks);
                        List<Type> jobTypes = taskAssembly.GetTypes().Where(x => type.IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface).ToList();

                        vueDictionaryDTO = new VueDictionaryDTO
                        {
                            DicNo = key,
                            Config = "",
                            Data = jobTypes.Select(x => new { label = x.Name, value = x.Name })
                        };
                        break;
                    // A single fixed option naming the task assembly, with no reflection involved.
                    case "jobAssembly":
                        vueDictionaryDTO = new VueDictionaryDTO
                        {
                            DicNo = key,
                            Config = "",
                            Data = new List<object> { new { label = "DORDEBEXWCS_Tasks", value = "DORDEBEXWCS_Tasks" } }
                        };
                        break;
                    case "deviceStatus":
                        var deviceList = new List<object>();
                        Type deviceStatus = typeof(DeviceStatusEnum);
                        // The Cast<int> works only if the enum's underlying type is int; another
                        // underlying type throws, and the key returns null.
                        List<int> deviceStatusValues = Enum.GetValues(deviceStatus).Cast<int>().ToList();
                        foreach (int item in deviceStatusValues)
                        {
                            // ToString on a defined value gives the member name, which GetField
                            // resolves so its attribute can be read.
                            FieldInfo field = deviceStatus.GetField(((DeviceStatusEnum)item).ToString());
                            DescriptionAttribute attribute = field.GetCustomAttribute<DescriptionAttribute>();
                            if (attribute != null)
                            {
                                // For a member with value 1 and Description "Running", the entry
                                // is { label = "1", value = "Running" }.
                                deviceList.Add(new { label = item.ToString(), value = attribute.Description });
                            }
                            else
                            {
                                deviceList.Add(new { label = item.ToString(), value = item.ToString() });
                            }
                        }
                        vueDictionaryDTO = new VueDictionaryDTO
                        {
                            DicNo = key,
                            Config = "",
                            Data = deviceList
                        };
                        break;
                    // The inbound-status members come first, followed by the outbound-status
                    // members, all in one list. A number used by both enums therefore appears once
                    // for each, and only the value text tells them apart.
                    case "taskState":
                        var taskstatelist = new List<object>();
                        List<int> taskStateValues = Enum.GetValues(typeof(TaskInStatusEnum)).Cast<int>().ToList();
                        foreach (int item in taskStateValues)
                        {
                            FieldInfo taskStatefield = typeof(TaskInStatusEnum).GetField(((TaskInStatusEnum)item).ToString());
                            DescriptionAttribute attribute = taskStatefield.GetCustomAttribute<DescriptionAttribute>();
                            if (attribute != null)
                            {
                                taskstatelist.Add(new { label = item.ToString(), value = attribute.Description });
                            }
                            else
                            {
                                taskstatelist.Add(new { label = item.ToString(), value = item.ToString() });
                            }
                        }

                        List<int> outstateValues = Enum.GetValues(typeof(TaskOutStatusEnum)).Cast<int>().ToList();
                        foreach (int item in outstateValues)
                        {
                            FieldInfo taskTypefield = typeof(TaskOutStatusEnum).GetField(((TaskOutStatusEnum)item).ToString());
                            DescriptionAttribute attribute = taskTypefield.GetCustomAttribute<DescriptionAttribute>();
                            if (attribute != null)
                            {
                                taskstatelist.Add(new { label = item.ToString(), value = attribute.Description });
                            }
                            else
                            {
                                taskstatelist.Add(new { label = item.ToString(), value = item.ToString() });
                            }
                        }
                        vueDictionaryDTO = new VueDictionaryDTO
                        {
                            DicNo = key,
                            Config = "",
                            Data = taskstatelist
                        };
                        break;
                    // Concatenates four enums in a fixed order: inbound, outbound, relocation,
                    // then other task types. The same number can occur once for each enum.
                    case "taskType":
                        var taskTypelist = new List<object>();
                        List<int> inValues = Enum.GetValues(typeof(TaskInboundTypeEnum)).Cast<int>().ToList();
                        foreach (int item in inValues)
                        {
                            FieldInfo taskTypefield = typeof(TaskInboundTypeEnum).GetField(((TaskInboundTypeEnum)item).ToString());
                            DescriptionAttribute attribute = taskTypefield.GetCustomAttribute<DescriptionAttribute>();
                            if (attribute != null)
                            {
                                taskTypelist.Add(new { label = item.ToString(), value = attribute.Description });
                            }
                            else
                            {
                                taskTypelist.Add(new { label = item.ToString(), value = item.ToString() });
                            }
                        }

                        List<int> outValues = Enum.GetValues(typeof(TaskOutboundTypeEnum)).Cast<int>().ToList();
                        foreach (int item in outValues)
                        {
                            FieldInfo taskTypefield = typeof(TaskOutboundTypeEnum).GetField(((TaskOutboundTypeEnum)item).ToString());
                            DescriptionAttribute attribute = taskTypefield.GetCustomAttribute<DescriptionAttribute>();
                            if (attribute != null)
                            {
                                taskTypelist.Add(new { label = item.ToString(), value = attribute.Description });
                            }
                            else
                            {
                                taskTypelist.Add(new { label = item.ToString(), value = item.ToString() });
                            }
                        }

                        List<int> relocationTypeValues = Enum.GetValues(typeof(TaskRelocationTypeEnum)).Cast<int>().ToList();
                        foreach (int item in relocationTypeValues)
                        {
                            FieldInfo taskTypefield = typeof(TaskRelocationTypeEnum).GetField(((TaskRelocationTypeEnum)item).ToString());
                            DescriptionAttribute attribute = taskTypefield.GetCustomAttribute<DescriptionAttribute>();
                            if (attribute != null)
                            {
                                taskTypelist.Add(new { label = item.ToString(), value = attribute.Description });
                            }
                            else
                            {
                                taskTypelist.Add(new { label = item.ToString(), value = item.ToString() });
                            }
                        }

                        List<int> otherTypeValues = Enum.GetValues(typeof(TaskOtherTypeEnum)).Cast<int>().ToList();
                        foreach (int item in otherTypeValues)
                        {
                            FieldInfo taskTypefield = typeof(TaskOtherTypeEnum).GetField(((TaskOtherTypeEnum)item).ToString());
                            DescriptionAttribute attribute = taskTypefield.GetCustomAttribute<DescriptionAttribute>();
                            if (attribute != null)
                            {
                                taskTypelist.Add(new { label = item.ToString(), value = attribute.Description });
                            }
                            else
                            {
                                taskTypelist.Add(new { label = item.ToString(), value = item.ToString() });
                            }
                        }

                        vueDictionaryDTO = new VueDictionaryDTO
                        {
                            DicNo = key,
                            Config = "",
                            Data = taskTypelist
                        };
                        break;
                    // Finds the concrete BaseCommunicator subclasses in the communicator assembly
                    // loaded from the base folder. Each class name becomes label, and value is its
                    // class-level Description or the name again.
                    case "devicePlcType":
                        var type1 = typeof(BaseCommunicator);
                        var dlls1 = AppContext.BaseDirectory;
                        var communicatorPath = Path.Combine(dlls1, "DORDEBEXWCS_Communicator.dll");
                        Assembly assembly = Assembly.LoadFrom(communicatorPath);
                        // GetTypes throws ReflectionTypeLoadException if any type in the assembly
                        // fails to load, which sends this key to the null result.
                        List<Type> objs = assembly.GetTypes().Where(x => type1.IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface).ToList();
                        var plcTypeList = new List<object>();
                        foreach (Type item in objs)
                        {
                            var des = item.GetCustomAttribute<DescriptionAttribute>();
                            if (des != null)
                            {
                                plcTypeList.Add(new { label = item.Name, value = des.Description });
                            }
                            else
                            {
                                plcTypeList.Add(new { label = item.Name, value = item.Name });
                            }
                        }
                        vueDictionaryDTO = new VueDictionaryDTO
                        {
                            DicNo = key,
                            Config = "",
                            Data = plcTypeList
                        };
                        break;
                    // Uses the assembly that already defines IDevice instead of loading a file, so
                    // only device types declared in that same assembly are listed.
                    case "deviceType":
                        var type2 = typeof(IDevice);
                        var quartzjob = Assembly.GetAssembly(type2);
                        List<Type> iobjs = quartzjob.GetTypes().Where(x => type2.IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface).ToList();
                        var deviceTypeList = new List<object>();
                        foreach (Type item in iobjs)
                        {
                            var des = item.GetCustomAttribute<DescriptionAttribute>();
                            if (des != null)
                            {
                                deviceTypeList.Add(new { label = item.Name, value = des.Description });
                            }
                            else
                            {
                                deviceTypeList.Add(new { label = item.Name, value = item.Name });
                            }
                        }
                        vueDictionaryDTO = new VueDictionaryDTO
                        {
                            DicNo = key,
                            Config = "",
                            Data = deviceTypeList
                        };
                        break;
                    // Enum-based like deviceStatus, built from RouterInOutType with the same
                    // label/value layout.
                    case "inOutType":
                        var typelist = new List<object>();
                        List<int> values = Enum.GetValues(typeof(RouterInOutType)).Cast<int>().ToList();
                        foreach (int value in values)
                        {
                            FieldInfo field = typeof(RouterInOutType).GetField(((RouterInOutType)value).ToString());
                            DescriptionAttribute attribute = field.GetCustomAttribute<DescriptionAttribute>();
                            if (attribute != null)
                            {
                                typelist.Add(new { label = value.ToString(), value = attribute.Description });
                            }
                            else
                            {
                                typelist.Add(new { label = value.ToString(), value = value.ToString() });
                            }
                        }
                        vueDictionaryDTO = new VueDictionaryDTO
                        {
                            DicNo = key,
                            Config = "",
                            Data = typelist
                        };
                        break;
                    // Enum-based list of PlatformStationEnum members; this key is matched
                    // case-sensitively, so it must appear with this exact spelling in the setting.
                    case "PlatformStationEnum":
                        var platformStationlist = new List<object>();
                        List<int> platformStationValues = Enum.GetValues(typeof(PlatformStationEnum)).Cast<int>().ToList();
                        foreach (int item in platformStationValues)
                        {
                            FieldInfo platformStationField = typeof(PlatformStationEnum).GetField(((PlatformStationEnum)item).ToString());
                            DescriptionAttribute attribute = platformStationField.GetCustomAttribute<DescriptionAttribute>();
                            if (attribute != null)
                            {
                                platformStationlist.Add(new { label = item.ToString(), value = attribute.Description });
                            }
                            else
                            {
                                platformStationlist.Add(new { label = item.ToString(), value = item.ToString() });
                            }
                        }
                        vueDictionaryDTO = new VueDictionaryDTO
                        {
                            DicNo = key,
                            Config = "",
                            Data = platformStationlist
                        };
                        break;
                    // An unknown key leaves the result null, and the caller ignores it.
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                vueDictionaryDTO = null;
            }
            return vueDictionaryDTO;
        }
    }
}
