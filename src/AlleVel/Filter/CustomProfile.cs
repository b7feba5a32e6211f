/*
 * Declares the AutoMapper mappings between entities, DTOs and job commands; members whose names
 * match are mapped by convention.
 */
using AutoMapper;
using DORDEBEXWCS_DTO.System;
using DORDEBEXWCS_DTO.TaskInfo;
using DORDEBEXWCS_Model.Models;
using DORDEBEXWCS_QuartzJob.DTO;
using DORDEBEXWCS_QuartzJob.Models;
using DORDEBEXWCS_Tasks.ConveyorLineJob;

namespace AlleVel.Filter
{
    public class CustomProfile : AutoMapper.Profile
    {
        public CustomProfile()
        {
            //自定义规则，类字段名和属性名不匹配，则通过ForMember()方法可对该字段自定义赋值
            //DTO
            CreateMap<Sys_Menu, MenuDTO>();
            CreateMap<Dt_DeviceInfo, DeviceInfoDTO>();
            // The DTO's Id is copied into the task's WMSId.
            CreateMap<WMSTaskDTO, Dt_Task>().ForMember(a => a.WMSId, b => b.MapFrom(c => c.Id));
            // A task becomes a conveyor line command, with NextAddress as the target address and
            // PalletCode as the barcode.
            CreateMap<Dt_Task, ConveyorLineTaskCommand>().ForMember(a => a.TargetAddress, b => b.MapFrom(c => c.NextAddress)).
                ForMember(a => a.Barcode, b => b.MapFrom(c => c.PalletCode)).
                ForMember(a => a.TaskNum, b => b.MapFrom(c => c.TaskNum));
        }

    }
}
