// Namespaces the tariff files import although none of their types is used there.
namespace Mitevo.Drabetro.Tariffs2.Mutex { }
namespace Mitevo.Drabetro.Tariffs2.ParametersMutex { }
namespace SyteZa.DORLELIO.Utils { }
namespace SyteZa.MiteVo.Tariffs.Common { }
