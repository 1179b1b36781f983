using System;
using System.Linq;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.Admin.Services
{
    /// <summary>
    /// ISDKReferenceService的按时间调用的形式
    /// </summary>
    partial class SDKReferenceService
    {
        /// <summary>
        /// 同步SDK引用（now：本次同步的时间）
        /// </summary>
        public ISDKReference[] SyncSDKReferences(long now)
        {
            return SyncSDKReferences();
        }

        /// <summary>
        /// 更新SDK引用的状态：客户端类型已不能加载的引用锁定，能加载的解锁
        /// </summary>
        public void UpdateState(long now)
        {
            var changed = GetObjects<SDKReference>().Where(item =>
            {
                bool locked = Type.GetType(item.SDKClientType + ", " + item.AssemblyName) == null;
                if (item.IsLocked == locked)
                {
                    return false;
                }
                item.IsLocked = locked;
                item.SetState(ObjectStateType.Modify);
                return true;
            }).ToArray();
            SaveObjects(changed);
        }
    }
}
