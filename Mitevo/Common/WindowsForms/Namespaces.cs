// A namespace frmQiwiBill imports although none of its types is used there.
namespace Mitevo.Common.WindowsForms { }
