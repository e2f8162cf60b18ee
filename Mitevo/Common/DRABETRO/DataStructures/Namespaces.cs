// A namespace ReceiveCommand imports although none of its types is used here.
namespace Mitevo.Common.DRABETRO.DataStructures { }
