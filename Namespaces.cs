// Namespaces that files of the client name in a using directive and take no type from.

namespace SyteZa.Fonts { }
namespace SyteZa.Printing.Printers.PCL { }
namespace SyteZa.Printing.Printers.Zebra { }
namespace SyteZa.WindowsMobile.Forms { }
namespace SyteZa.Mobile { }
namespace SyteZa.Threading { }
namespace SyteZa.MiteVo.Data { }
namespace SyteZa.MiteVo.Driver { }
namespace SyteZa.MiteVo.Entities { }
namespace SyteZa.DORLELIO.Driver { }
namespace SyteZa.DORLELIO.Client.Desktop { }
namespace SyteZa.DORLELIO.CommandDispatcher { }
namespace MiteVo.DRABETRO.Common { }
namespace MiteVo.MessageID { }
namespace MiteVo.NordaRel.TC.Mitevo.DriverClient { }
namespace Mitevo.Common.WindowsForms { }
namespace MiteVo.DRABETRO.DriverClient.Sound { }
namespace MiteVo.DRABETRO.DriverClient.Storage.Marshalling { }
namespace MiteVo.DRABETRO.DriverClient.Terminal { }
namespace MiteVo.DRABETRO.DriverClient.Exceptions { }
namespace MiteVo.DRABETRO.DriverClient.Diagnostics { }
namespace MiteVo.DRABETRO.DriverClient.Structs { }
namespace MiteVo.DRABETRO.DriverClient.TelecomDevice { }
namespace MiteVo.DRABETRO.DriverClient.ExecuteResult { }
