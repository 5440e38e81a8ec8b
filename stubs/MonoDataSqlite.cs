// Stand-in for Mono.Data.Sqlite, which no registry serves: its connection, with Mono's
// "URI=file:caminho" connection string, handing on to Microsoft.Data.Sqlite for the real work.
namespace Mono.Data.Sqlite
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        public SqliteConnection(string conexao) : base(conexao.Replace("URI=file:", "Data Source=")) { }
    }
}
