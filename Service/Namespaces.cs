// Namespaces that InterfacesServer.cs and ServiceDiagnosticsHelper.cs name in a using directive and take no type from.
namespace Mitevo.DRABETRO.Logging.Entity { }
namespace SyteZa.MiteVo.SDTP1.Data { }
