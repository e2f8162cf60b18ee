/*
 * Declares two callback delegates: one passes an array of ActiveDriverInfo, the other a Version
 * together with a flag saying whether an update is available.
 */
using System;

using MiteVo.DRABETRO.DriverClient.Service;
using SyteZa.DORLELIO.Common;
using SyteZa.DORLELIO.CommandDispatcher;
using SyteZa.DORLELIO.Server.Drivers;
using SyteZa.MiteVo;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.Enums;
using SyteZa.MiteVo.SDTP1.Data;

namespace MiteVo.DRABETRO.DriverClient
{
	public delegate void ActiveDriversReceivedEventHandler(ActiveDriverInfo[] drivers);
    public delegate void ApplicationUpdateReceivedEventHandler(Version newVersion, bool updateAvailable);
}
