/*
 * Exposes the log files under NLogHelper.LogPath: a sorted list of their paths relative to that
 * folder, and the full text of one file chosen by such a relative path.
 */
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_Core.NLogManager;
using DORDEBEXWCS_DTO.System;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model.Models;

namespace DORDEBEXWCS_SystemServices
{
    public class Sys_LogService : ServiceBase<Sys_Log>, ISys_LogService
    {
        public Sys_LogService(WCSDbContext db) : base(db)
        {
        }

        public WebResponseContent GetLogList()
        {
            // A missing log folder yields an empty list instead of an exception.
            string[] files = Directory.Exists(NLogHelper.LogPath) ? Directory.GetFiles(NLogHelper.LogPath, "*", SearchOption.AllDirectories) : Array.Empty<string>();
            return WebResponseContent.Instance.OK(data: files.Select(x => Path.GetRelativePath(NLogHelper.LogPath, x)).OrderBy(x => x));
        }

        public WebResponseContent GetLogData(GetLogParm parm)
        {
            string path = Path.GetFullPath(Path.Combine(NLogHelper.LogPath, parm?.Path ?? ""));
            // The resolved path must lie strictly inside the log folder. "../DORDEBEXWCS_Core.dll"
            // resolves to the parent folder and a null parm resolves to the folder itself, so both
            // are refused.
            if (!path.StartsWith(Path.GetFullPath(NLogHelper.LogPath) + Path.DirectorySeparatorChar) || !File.Exists(path))
            {
                return WebResponseContent.Instance.Error("日志文件不存在");
            }
            using StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            // The file was opened with FileShare.ReadWrite, so a file the logger still holds for
            // writing can be read.
            return WebResponseContent.Instance.OK(data: reader.ReadToEnd());
        }
    }
}
