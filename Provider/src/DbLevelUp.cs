/*
 * Brings the local SQLite schema up to date before the app uses the connection.
 * CreateTableWithUpgrades reads the stored user_version once, then goes through a fixed list of
 * model tables. A table missing from sqlite_master is created from its class, and a table that
 * exists is handed to DatabaseUpgradeIfNecessary, which runs the numbered UpgradeXToY steps from
 * the stored version onward. Each step acts only on the table names it checks for, so passing
 * every table through every step changes nothing for the others. After all tables are handled, the
 * version is stamped and the transaction committed, with every operation taken under
 * Database.locker.
 */
using System;
using Xamarin.Forms;
using Provider;
using SQLite;

namespace Provider
{
    /// <summary>
    /// Holds no fields; all state lives in the database file (its tables and user_version) and in
    /// the shared Database.locker, so an instance only groups the schema methods.
    /// </summary>
    public class DbLevelUp
    {
        /// <summary>
        /// The int is concatenated into the statement text; being an int, it can only add digits
        /// and an optional minus sign. C# locks are re-entrant on the same thread, so taking
        /// Database.locker here inside the outer pass does not block.
        /// </summary>
        void UpdateDatabaseVersion(SQLiteConnection database, int version)
        {
            lock (Database.locker)
            {
                database.Execute("PRAGMA user_version = " + version + ";");
            }
        }

        /// <summary>
        /// user_version is an integer SQLite keeps in the database header. A newly created database
        /// file reports 0, so a fresh install starts from 0 and each of its tables is created
        /// rather than upgraded.
        /// </summary>
        int GetDatabaseVersion(SQLiteConnection database)
        {
            lock (Database.locker)
            {
                return database.ExecuteScalar<int>("PRAGMA user_version;");
            }
        }

        /// <summary>
        /// Holds Database.locker for the whole pass, so no other code using that lock sees a
        /// half-upgraded schema. The pass and its version stamp are one transaction, so a pass
        /// that is killed or fails leaves no step half done. Returns the open connection for the
        /// caller to use.
        /// </summary>
        public SQLiteConnection CreateTableWithUpgrades()
        {
            lock (Database.locker)
            {
                // The connection comes from the platform's ISQLite implementation, resolved
                // through DependencyService.
                SQLiteConnection database = DependencyService.Get<ISQLite>().GetConnection();
                database.BeginTransaction();

                // Read once, before any table is touched, so every table is judged against the
                // same starting version even though the stamp changes at the end. For example, a
                // stored 5 means each existing table gets Upgrade5To6 and then Upgrade6To7.
                int currentVersion = GetDatabaseVersion(database);

                // Each block below follows the same pattern. sqlite_master has one row per table,
                // so no matching name means the table is absent and CreateTable builds it from the
                // model class. A table that is present goes through the upgrade ladder instead,
                // and a table just created skips the ladder because it is built from the class's
                // current columns.
                string SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='AppUser';";

                // A null or empty result both count as missing.
                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<AppUser>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "AppUser");

                // Attendance is touched by three steps: Upgrade3To4, Upgrade4To5 and Upgrade5To6.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='Attendance';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<Attendance>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "Attendance");

                // Child receives its address columns in Upgrade2To3.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='Child';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<Child>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "Child");

                // Contact, like Parent further down, is changed only by Upgrade1To2.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='Contact';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<Contact>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "Contact");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ChildContact';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ChildContact>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ChildContact");

                // RollCallTransaction gains SignInTemperature in Upgrade5To6.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='RollCallTransaction';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<RollCallTransaction>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "RollCallTransaction");

                // HeadCount, like the other tables named in no step, passes through the ladder
                // without change.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='HeadCount';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<HeadCount>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "HeadCount");

                // HeadCountLine gains Temperature in Upgrade5To6.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='HeadCountLine';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<HeadCountLine>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "HeadCountLine");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='AppLog';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<AppLog>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "AppLog");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='Permission';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<Permission>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "Permission");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='AccessSite';";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<AccessSite>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "AccessSite");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ChildMedical'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ChildMedical>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ChildMedical");

                // Parent receives the same six address columns as Contact in Upgrade1To2.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='Parent'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<Parent>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "Parent");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ChildGroup'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ChildGroup>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ChildGroup");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ChildContactDoc'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ChildContactDoc>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ChildContactDoc");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ChildDoc'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ChildDoc>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ChildDoc");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='SiteReference'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<SiteReference>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "SiteReference");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ParentNote'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ParentNote>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ParentNote");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='Entity'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<Entity>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "Entity");

                // SiteSetting gains TemperatureOption in Upgrade5To6.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='SiteSetting'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<SiteSetting>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "SiteSetting");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ServerCommand'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ServerCommand>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ServerCommand");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='MissingSignatureAttendance'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<MissingSignatureAttendance>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "MissingSignatureAttendance");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='GroupFilter'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<GroupFilter>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "GroupFilter");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='OrgGroup'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<OrgGroup>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "OrgGroup");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ChildOrgGroup'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ChildOrgGroup>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ChildOrgGroup");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='BasicFilter'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<BasicFilter>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "BasicFilter");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='FeederSchool'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<FeederSchool>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "FeederSchool");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='MediaQueueData'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<MediaQueueData>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "MediaQueueData");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='SiteNote'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<SiteNote>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "SiteNote");

                // StaffRoster gains ClockInTemperature and ClockOutTemperature in Upgrade6To7.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='StaffRoster'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<StaffRoster>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "StaffRoster");

                // ClockInOutTransaction gains Temperature in Upgrade6To7.
                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ClockInOutTransaction'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ClockInOutTransaction>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ClockInOutTransaction");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='SiteTimeZone'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<SiteTimeZone>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "SiteTimeZone");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='DynamicFieldData'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<DynamicFieldData>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "DynamicFieldData");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='SiteMediaData'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<SiteMediaData>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "SiteMediaData");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='SiteUpdatedStatusData'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<SiteUpdatedStatusData>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "SiteUpdatedStatusData");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='RollCallSignalSync'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<RollCallSignalSync>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "RollCallSignalSync");

                SQL = "SELECT name FROM sqlite_master WHERE type='table' AND name='ChildNote'";

                if (String.IsNullOrEmpty(database.ExecuteScalar<string>(SQL)))
                    database.CreateTable<ChildNote>();
                else
                    DatabaseUpgradeIfNecessary(database, currentVersion, "ChildNote");
                // EntityQueue skips both the sqlite_master check and the upgrade ladder;
                // CreateTable is called for it on every pass.
                database.CreateTable<EntityQueue>();
                // Set DatabaseVersion (last version in Constants.cs)
                if (currentVersion < Constants.DatabaseLastVersion)
                    UpdateDatabaseVersion(database, Constants.DatabaseLastVersion);
                // The stamp above is written only when the stored version is lower, so a stored
                // version at or above Constants.DatabaseLastVersion is left as it is and never
                // lowered. Commit makes the table changes and the new user_version take effect
                // together, while the lock is still held.
                database.Commit();

                return database;
            }
        }

        /// <summary>
        /// Runs the steps as a ladder. version is the first target to reach, and each if runs its
        /// step when version is at or below that step's target, so every later step runs too. For
        /// example, currentVersion 2 gives version 3: Upgrade1To2 is skipped, and Upgrade2To3
        /// through Upgrade6To7 run in that order.
        /// </summary>
        void DatabaseUpgradeIfNecessary(SQLiteConnection database, int currentVersion, string tableName)
        {
            // Once the stored version has reached Constants.DatabaseLastVersion, no step runs for
            // this table.
            if (currentVersion < Constants.DatabaseLastVersion)
            {
                int version = currentVersion + 1;

                if (version <= 2)
                    Upgrade1To2(database, tableName);

                if (version <= 3)
                    Upgrade2To3(database, tableName);

                if (version <= 4)
                    Upgrade3To4(database, tableName);

                if (version <= 5)
                    Upgrade4To5(database, tableName);

                if (version <= 6)
                    Upgrade5To6(database, tableName);

                // A new step belongs at the end of this chain, with Constants.DatabaseLastVersion
                // raised to match. Otherwise the outer check stops it from being reached on
                // databases already stamped.
                if (version <= 7)
                    Upgrade6To7(database, tableName);
            }
        }

        /// <summary>
        /// Adds the six address columns to Contact and Parent. Unlike the later steps there is no
        /// try/catch, so a failing ALTER propagates out of CreateTableWithUpgrades, whose
        /// transaction then leaves the schema and user_version unchanged.
        /// </summary>
        public void Upgrade1To2(SQLiteConnection database, string tableName)
        {
            // Taking the lock again here is re-entrant when the call comes from
            // CreateTableWithUpgrades, and it also covers a direct call to this public method.
            lock (Database.locker)
            {
                // tableName only picks the branch, because the name written into the SQL is a
                // literal, so any other table name does nothing. Each ALTER TABLE ADD COLUMN adds
                // a single column, hence six separate statements.
                if (tableName.Equals("Contact"))
                {
                    string query = @"ALTER TABLE {0} ADD COLUMN StreetNum NVARCHAR(50); ";
                    query = string.Format(query, "Contact");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN Address NVARCHAR(500); ";
                    query = string.Format(query, "Contact");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN Suburb NVARCHAR(50); ";
                    query = string.Format(query, "Contact");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN City NVARCHAR(50); ";
                    query = string.Format(query, "Contact");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN Country NVARCHAR(50); ";
                    query = string.Format(query, "Contact");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN PostCode NVARCHAR(50);";
                    query = string.Format(query, "Contact");
                    database.Execute(query);
                }
                else if (tableName.Equals("Parent"))
                {
                    // Same six columns and types as the Contact branch.
                    string query = @"ALTER TABLE {0} ADD COLUMN StreetNum NVARCHAR(50); ";
                    query = string.Format(query, "Parent");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN Address NVARCHAR(500); ";
                    query = string.Format(query, "Parent");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN Suburb NVARCHAR(50); ";
                    query = string.Format(query, "Parent");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN City NVARCHAR(50); ";
                    query = string.Format(query, "Parent");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN Country NVARCHAR(50); ";
                    query = string.Format(query, "Parent");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN PostCode NVARCHAR(50);";
                    query = string.Format(query, "Parent");
                    database.Execute(query);
                }
            }
        }

        /// <summary>
        /// Like Upgrade1To2, this step has no try/catch, so a failing ALTER here propagates out of
        /// the pass.
        /// </summary>
        public void Upgrade2To3(SQLiteConnection database, string tableName)
        {
            lock (Database.locker)
            {
                // Only the Child table is changed; every other name falls through without running
                // any SQL.
                if(tableName.Equals("Child"))
                {
                    string query = @"ALTER TABLE {0} ADD COLUMN StreetNum NVARCHAR(50); ";
                    query = string.Format(query, "Child");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN Address NVARCHAR(500); ";
                    query = string.Format(query, "Child");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN Suburb NVARCHAR(50); ";
                    query = string.Format(query, "Child");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN City NVARCHAR(50); ";
                    query = string.Format(query, "Child");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN Country NVARCHAR(50); ";
                    query = string.Format(query, "Child");
                    database.Execute(query);

                    query = @"ALTER TABLE {0} ADD COLUMN PostCode NVARCHAR(50);";
                    query = string.Format(query, "Child");
                    database.Execute(query);
                }
            }
        }

        /// <summary>
        /// The try/catch lets this step absorb failure: an ALTER that throws, for instance because
        /// the column already exists, is discarded and the ladder moves on to the next step.
        /// </summary>
        public void Upgrade3To4(SQLiteConnection database, string tableName)
        {
            lock (Database.locker)
            {
                try
                {
                    if (tableName.Equals("Attendance"))
                    {
                        // Declared NULL with no default, so existing Attendance rows read this
                        // column as NULL.
                        string query = @"ALTER TABLE {0} ADD COLUMN RollCallUpdatedOn DATETIME NULL;";
                        query = string.Format(query, "Attendance");
                        database.Execute(query);
                    }
                }
                catch (Exception exp)
                {

                }
            }
        }

        /// <summary>
        /// A pass starting at version 3 or lower reaches both this step and Upgrade3To4 for
        /// Attendance with the same column. Whichever ALTER meets an existing column throws into
        /// its catch, and the pass continues.
        /// </summary>
        public void Upgrade4To5(SQLiteConnection database, string tableName)
        {
            lock (Database.locker)
            {
                try
                {
                    if (tableName.Equals("Attendance"))
                    {
                        string query = @"ALTER TABLE {0} ADD COLUMN RollCallUpdatedOn DATETIME NULL;";
                        query = string.Format(query, "Attendance");
                        database.Execute(query);
                    }
                }
                catch (Exception exp)
                {

                }
            }
        }

        /// <summary>
        /// Each of four tables gets one nullable column. tableName matches at most one branch, and
        /// an exception from that ALTER is swallowed as in the earlier steps.
        /// </summary>
        public void Upgrade5To6(SQLiteConnection database, string tableName)
        {
            lock (Database.locker)
            {
                try
                {
                    if (tableName.Equals("SiteSetting"))
                    {
                        string query = @"ALTER TABLE {0} ADD COLUMN TemperatureOption INT NULL;";
                        query = string.Format(query, "SiteSetting");
                        database.Execute(query);
                    }
                    else if (tableName.Equals("Attendance"))
                    {
                        // SQLite accepts decimal(18,1) as a type name with numeric affinity and
                        // does not enforce the precision or scale.
                        string query = @"ALTER TABLE {0} ADD COLUMN SignInTemperature decimal(18,1) NULL;";
                        query = string.Format(query, "Attendance");
                        database.Execute(query);
                    }
                    else if (tableName.Equals("HeadCountLine"))
                    {
                        string query = @"ALTER TABLE {0} ADD COLUMN Temperature decimal(18,1) NULL;";
                        query = string.Format(query, "HeadCountLine");
                        database.Execute(query);
                    }
                    else if (tableName.Equals("RollCallTransaction"))
                    {
                        string query = @"ALTER TABLE {0} ADD COLUMN SignInTemperature decimal(18,1) NULL;";
                        query = string.Format(query, "RollCallTransaction");
                        database.Execute(query);
                    }
                }
                catch (Exception exp)
                {

                }
            }
        }

        /// <summary>
        /// The outer catch absorbs a failure from the ClockInOutTransaction ALTER or from
        /// StaffRoster's ClockOutTemperature ALTER. StaffRoster's ClockInTemperature failure is
        /// caught by its own inner block first.
        /// </summary>
        public void Upgrade6To7(SQLiteConnection database, string tableName)
        {
            lock (Database.locker)
            {
                try
                {
                    if (tableName.Equals("ClockInOutTransaction"))
                    {
                        string query = @"ALTER TABLE {0} ADD COLUMN Temperature decimal(18,1) NULL;";
                        query = string.Format(query, "ClockInOutTransaction");
                        database.Execute(query);
                    }
                    else if(tableName.Equals("StaffRoster"))
                    {
                        // The first column has its own try block, so the second is added even
                        // when the first already exists.
                        string query = @"ALTER TABLE {0} ADD COLUMN ClockInTemperature decimal(18,1) NULL;";
                        query = string.Format(query, "StaffRoster");
                        try
                        {
                            database.Execute(query);
                        }
                        catch (Exception)
                        {
                        }

                        // If this throws, the outer catch ends the step; nothing else follows in
                        // this branch.
                        query = @"ALTER TABLE {0} ADD COLUMN ClockOutTemperature decimal(18,1) NULL;";
                        query = string.Format(query, "StaffRoster");
                        database.Execute(query);
                    }
                }
                catch (Exception exp)
                {

                }
            }
        }
    }
}
