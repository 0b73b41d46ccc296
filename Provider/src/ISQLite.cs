/*
 * Supplies a SQLiteConnection from the sqlite-net library to callers.
 */
using SQLite;
using Xamarin.Forms;

namespace Provider
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
