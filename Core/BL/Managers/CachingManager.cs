using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Core.BL.Managers;
using SQLite;
using ScoresManager = Core.BL.Managers.ScoresManager;

namespace Core.BL.Managers
{
    /// <summary>
    /// Main caching manager. Implemented to provide offline modze
    /// </summary>
    public static class CachingManager
    {
        /// <summary>
        /// Indicates if caching is enabled in this device
        /// </summary>
        public static bool EnableCaching;

        /// <summary>
        /// Name of database file
        /// </summary>
        const string dbName = "betbc.db3";

        /// <summary>
        /// Database connection
        /// </summary>
        private static SQLiteConnection db;

        /// <summary>
        /// Static constructor
        /// </summary>
        static CachingManager()
        {
            // Caching starts enabled and is switched off only if opening the database throws.
            EnableCaching = true;

            InitDb();
        }

        /// <summary>
        /// Inits the database.
        /// </summary>
        private static void InitDb()
        {
            try
            {
                // The file lives in the app's personal folder, so it persists between runs and is
                // reached without any network.
                db = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName), false);
                //creating the table of scores, if it's not exists
                db.Execute("CREATE TABLE IF NOT EXISTS GetScoresCompletedEventArgsCover (Id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE, Date date, LangIso3 varchar(32))");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Every public method checks this flag and returns early, so one failure to open
                // makes the cache a no-op instead of throwing later.
                EnableCaching = false;
            }
        }

        /// <summary>
        /// Deletes the DB and creates it again.
        /// </summary>
        public static void ReInitializeDb()
        {
            string dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            try
            {
                // The connection is closed before deletion and reopened by InitDb; any exception
                // here is swallowed, so callers get no signal of failure.
                db.Close();
                if (File.Exists(dbPath))
                    File.Delete(dbPath);
                InitDb();
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Gets the scores by the specified date from some cache.
        /// </summary>
        /// <param name="LangIso3">Language ISO3 name (rus, eng etc).</param>
        public static async Task<ScoresManager.GetScoresCompletedEventArgs> GetScoresByDate(DateTime Date, string LangIso3)
        {
            GetScoresCompletedEventArgsCover result1 = null, result2 = null;
            List<Task<GetScoresCompletedEventArgsCover>> reqs = null;

            if (!EnableCaching || db == null)
                return null;

            // The table is created before querying so a fresh database still answers with null
            // rather than failing on a missing table.
            db.CreateTable<GetScoresCompletedEventArgsCover>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);
            reqs = new List<Task<GetScoresCompletedEventArgsCover>>();
            var req = new Task<GetScoresCompletedEventArgsCover>(() =>
            {
                return db.Table<GetScoresCompletedEventArgsCover>().Where(x => x.Date == Date && x.LangIso3 == LangIso3).FirstOrDefault();
            });
            reqs.Add(req);
            req.Start();

            // A nonzero day shift can move matches across the day boundary, so a second lookup is
            // made only for today or later; past dates get one query and reqs holds a single task.
            if (TimeZoneManager.CurrentDayShift != 0 && (Date.Date >= DateTime.Now.Date)) //If time shift is applied and requested date could be affected by it
            {
                var dateShifted = new Task<GetScoresCompletedEventArgsCover>(() =>
                {
                    try
                    {
                        // With a shift of -1, a request for 10 June also reads the cover stored
                        // for 9 June, and both are merged below.
                        var shiftedDate = Date.AddDays(TimeZoneManager.CurrentDayShift);
                        return db.Table<GetScoresCompletedEventArgsCover>().Where(x => x.Date == shiftedDate && x.LangIso3 == LangIso3).FirstOrDefault(); //we have to request the shifted day as well, because it could step into our
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    return null;
                });
                reqs.Add(dateShifted);
                dateShifted.Start();
            }
            // WaitAll blocks its thread, so it runs inside a started task and the caller awaits
            // that task instead of blocking.
            await Task.Factory.StartNew(() => Task.WaitAll(reqs.ToArray()));
            result1 = req.Result;
            // reqs[1] exists only when the shifted query was added, so result2 stays null
            // otherwise.
            result2 = reqs.Count > 1 ? reqs[1].Result : null;

            ScoresManager.GetScoresCompletedEventArgs scores_result, scores_result2;
            scores_result = result1 == null ? null : await result1.GetCover<ScoresManager.GetScoresCompletedEventArgs>();
            scores_result2 = result2 == null ? null : await result2.GetCover<ScoresManager.GetScoresCompletedEventArgs>();

            // Either input may be null here; the merge also receives the requested date so it can
            // place the shifted results.
            ScoresManager.GetScoresCompletedEventArgs result = await ScoresManager.GetMergedScoresTask(scores_result, scores_result2, Date);
            // The shifted cover's own first modify date becomes ScoresModifyDate2, so the two
            // sources stay distinguishable after the merge.
            if (scores_result != null && scores_result2 != null)
            {
                result.ScoresModifyDate1 = scores_result.ScoresModifyDate1;
                result.ScoresModifyDate2 = scores_result2.ScoresModifyDate1;
            }
            else if (scores_result != null)
                result.ScoresModifyDate1 = scores_result.ScoresModifyDate1;
            else if (scores_result2 != null)
                result.ScoresModifyDate2 = scores_result2.ScoresModifyDate1;

            return result;
        }

        /// <summary>
        /// Gets the scores cover by the specified date from cache.
        /// </summary>
        /// <param name="LangIso3">Language ISO3 name (rus, eng etc).</param>
        public static async Task<GetScoresCompletedEventArgsCover> GetScoresCoverByDate(DateTime Date, string LangIso3)
        {
            if (!EnableCaching || db == null)
                return null;

            // Same table guarantee as in GetScoresByDate; the result is null when no cover matches
            // both date and language.
            db.CreateTable<GetScoresCompletedEventArgsCover>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);
            var req = new Task<GetScoresCompletedEventArgsCover>(() =>
            {
                return db.Table<GetScoresCompletedEventArgsCover>().Where(x => x.Date == Date && x.LangIso3 == LangIso3).FirstOrDefault();
            });
            req.Start();
            return await req;
        }

        /// <summary>
        /// Caches the scores to data base async.
        /// </summary>
        public static async Task CacheScoresToDataBase(ScoresManager.GetScoresCompletedEventArgs scores, DateTime? Date, string LangIso3)
        {
            // A missing date, a null score set or a disabled cache all make this a silent no-op.
            if (!EnableCaching || db == null || !Date.HasValue)
                return;
            if (scores == null)
                return;
            var task = new Task<Task>(async () =>
            {
                GetScoresCompletedEventArgsCover t = new GetScoresCompletedEventArgsCover(scores, Date.Value, LangIso3);
                // At most one cover per date and language is kept: an existing one is removed
                // before the new one is inserted.
                var existing = await GetScoresCoverByDate(Date.Value, LangIso3);
                if (existing != null)
                    db.Delete(existing);
                db.Insert(t);
            });
            task.Start();
            await task.Unwrap();
        }

        /// <summary>
        /// Puts the data to the database to the specified section, replacing the records of the section
        /// </summary>
        public static async Task PutData<T>(T Data, string Section, DateTime Timestamp)
        {
            // Null data or section is ignored so the table never gets an empty section record.
            if (!EnableCaching || db == null || Section == null || Data == null)
                return;
            var task = new Task(() =>
            {
                // Every record of the section is removed first, so after the insert the section
                // holds exactly this one item.
                foreach (var el in db.Table<SectionCover<T>>().Where(x => x.Section == Section))
                {
                    db.Delete(el);
                }
                SectionCover<T> t = new SectionCover<T>(Data, Section, Timestamp);
                db.Insert(t);
            });
            task.Start();
            await task;
        }

        /// <summary>
        /// Puts the data to the database to the specified section, updating the record with the same timestamp if it exists
        /// </summary>
        public static async Task PutPersistentData<T>(T Data, string Section, DateTime Timestamp)
        {
            if (!EnableCaching || db == null || Section == null || Data == null)
                return;
            var task = new Task<Task>(async () =>
            {
                SectionCover<T> record = new SectionCover<T>(Data, Section, Timestamp);
                // Lookup is by section and exact timestamp, so records with other timestamps in
                // the same section are kept.
                var existing = await GetPersistentData<T>(Section, Timestamp);
                if (existing != null)
                {
                    foreach (var el in db.Table<SectionCover<T>>().Where(x => x.Section == Section && x.Timestamp == Timestamp).ToList())
                        db.Delete(el);
                    db.Insert(record);
                }
                else
                {
                    db.Insert(record);
                }
            });
            task.Start();
            await task.Unwrap();
        }

        /// <summary>
        /// Gets the data of the specified section from the database
        /// </summary>
        public static async Task<T> GetData<T>(string Section, DateTime Expiration)
        {
            if (!EnableCaching || db == null)
                return default(T);
            var req = new Task<SectionCover<T>>(() =>
            {
                db.CreateTable<SectionCover<T>>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);
                // Expiration is a lower bound: only records stamped at or after it count as fresh,
                // and older ones yield the default value.
                return db.Table<SectionCover<T>>().Where(x => x.Section == Section && x.Timestamp >= Expiration).FirstOrDefault();
            });
            req.Start();
            var cover = await req;
            if (cover == null)
                return default(T);
            var getCoverTask = cover.GetCover<T>();
            {
                await getCoverTask;
                return getCoverTask.Result;
            }
        }

        /// <summary>
        /// Gets the persistent data of the specified section from the database
        /// </summary>
        public static async Task<T> GetPersistentData<T>(string Section, DateTime Timestamp)
        {
            if (!EnableCaching || db == null)
                return default(T);
            var req = new Task<SectionCover<T>>(() =>
            {
                db.CreateTable<SectionCover<T>>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);
                // Unlike GetData, this matches the timestamp exactly rather than treating it as an
                // expiry limit.
                return db.Table<SectionCover<T>>().Where(x => x.Section == Section && x.Timestamp == Timestamp).FirstOrDefault();
            });
            req.Start();
            var res = await req;
            if (res == null)
                return default(T);
            return await res.GetCover<T>();
        }

        /// <summary>
        /// Limits the cached section, removing the records of the section beyond the MaxRecordsCount
        /// </summary>
        public static async Task LimitSectionSize<T>(string Section, int MaxRecordsCount)
        {
            if (!EnableCaching || db == null || Section == null)
                return;
            var task = new Task(() =>
            {
                var query = db.Table<SectionCover<T>>().Where(x => x.Section == Section).OrderByDescending(x => x.Timestamp);
                // Records beyond the MaxRecordsCount newest are deleted; a count of zero empties
                // the section.
                foreach (var el in query.Skip(MaxRecordsCount))
                {
                    db.Delete(el);
                }
            });
            task.Start();
            await task;
        }
    }
}
