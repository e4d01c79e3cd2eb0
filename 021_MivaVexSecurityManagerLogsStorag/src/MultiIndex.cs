/*
 * Stores log documents in one Lucene index per UTC day, each in a folder named by its date under a
 * root location, and serves reads over a chosen range of days. Writes go through AddLoggedEvent,
 * which finds or creates the day's partition and its lazily opened writer; Commit and Rollback
 * then act on every open writer. Reads go through UseSearcher and UseReader, which under a shared
 * read lock rebuild a MultiReader from per-day readers cached in _initializedReaders.
 * DoStructureMaintenance takes the exclusive write lock to close writers of finished days, rebuild
 * the reader and delete folders that were renamed with an _X suffix after leaving the retention
 * window. The partition dictionary is replaced with a new copy on each change rather than edited,
 * so code enumerating it sees a consistent set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using MivaVex.SecurityManager.Base.Audit;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.LogsStorage.Fields;
using Directory = System.IO.Directory;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// Takes care of managing multiple indexes(partitions) based on the date of the data. Partitioning increases indexing and 
    /// searching speed on massive amounts of data, when the searches use time boundaries.
    /// </summary>
    internal class MultiIndex : IDisposable
    {
        /// <summary>
        /// Keyed by the UTC midnight that starts each day; ensurePartition and getValidPartitions
        /// build a new dictionary and swap the reference instead of editing this one, so code
        /// enumerating the old instance is not disturbed.
        /// </summary>
        private Dictionary<DateTime, IndexPartition> _partitions = new Dictionary<DateTime, IndexPartition>();
        private readonly string _location;
        private readonly IndexingProcessSettings _indexingSettings;
        private readonly bool _readOnly;
        /// <summary>
        /// Read mode is taken by UseSearcher and UseReader, write mode by DoStructureMaintenance,
        /// so maintenance does not close writers or dispose readers while a search holds the lock.
        /// </summary>
        private readonly ReaderWriterLockSlim _indexReaderWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Grace period added to a partition's end time before DoStructureMaintenance closes its
        /// writer, so the previous day's writer stays open for ten minutes past midnight.
        /// </summary>
        private readonly TimeSpan _buffer = new TimeSpan(0,0,10,0);
        /// <summary>
        /// How long UseSearcher and UseReader wait for the read lock before throwing
        /// InvalidOperationException.
        /// </summary>
        private readonly TimeSpan _acquireTimeSpan = new TimeSpan(0,0,2,0);
        /// <summary>
        /// Serializes callers that rebuild and then use the shared _reader and _searcher fields.
        /// </summary>
        private readonly object _readerSearcherSyncLock = new object();

        /// <summary>
        /// Per-day readers reused across rebuilds by createReadersAndSearcher until
        /// disposeReadResources disposes and clears them all.
        /// </summary>
        private readonly ConcurrentDictionary<DateTime, IndexReader> _initializedReaders = new ConcurrentDictionary<DateTime, IndexReader>();
        
        private MultiReader _reader;
        private IndexSearcher _searcher;
        /// <summary>
        /// Set when a partition is created or a writer is opened or closed; ensureIndexReader then
        /// rebuilds instead of reopening.
        /// </summary>
        private bool _indexReaderStructureIsDirty;
        private const int PartitionSizeInDays = 1;
        private const string PartitionNameFormat = "yyyy-MM-dd";
        /// <summary>
        /// Starts with an empty handler so raising it never needs a null check; it is raised from a
        /// background task in deleteOldPartitions.
        /// </summary>
        public event EventHandler<IndexPartitionDeletedEventArgs> IndexPartitionDeleted = delegate { };
        /// <summary>
        /// Static, so the per-day lock objects are shared by every MultiIndex in the process;
        /// entries are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<DateTime, object> _lockObjects = new ConcurrentDictionary<DateTime, object>();
        private static readonly object _lockObjectsSyncLock = new object();

        private readonly ILuceneLogsStorageSettingsProvider _settingsProvider;
        /// <summary>
        /// Only changed through Interlocked.Increment in AddLoggedEvent while CountEvents is true;
        /// exposed by IndexWriterDocs.
        /// </summary>
        private int _loggedEventsCount;

        /// <summary>
        /// Set at the end of each ensureIndexReader pass that gets past the empty-partitions check.
        /// </summary>
        public DateTime LastIndexReopenUTC { get; private set; }

        public int DaysToKeepInIndex
        {
            // Read from the settings provider on every access, so a retention change takes effect
            // at the next getValidPartitions call.
            get { return _settingsProvider.GetDaysToKeepInIndex(); }
        }
        public bool CountEvents { get; set; }
        public HashSet<IIndexFieldDescriptor> IndexFieldDescriptors { get; }

        /// <summary>
        /// Creates the root folder, loads every existing dated folder as a partition and opens a
        /// reader over them; when there are no partitions ensureIndexReader returns early, and the
        /// empty in-memory reader is used so that _reader and _searcher are set even with no data.
        /// </summary>
        public MultiIndex(string location, IndexingProcessSettings indexingSettings, HashSet<IIndexFieldDescriptor> indexFieldDescriptors, bool readOnly, ILuceneLogsStorageSettingsProvider settingsProvider)
        {
            //Ensures use of default settings if needed by any chance
            if (indexingSettings == null)
                indexingSettings = new IndexingProcessSettings();

            _settingsProvider = settingsProvider;
            _location = location;
            _indexingSettings = indexingSettings;
            IndexFieldDescriptors = indexFieldDescriptors;
            _readOnly = readOnly;
            ensureIndexLocation();
            refreshPartitionsList();
            ensureIndexReader();
            if (_reader == null)
                setNullReader();
        }

        /// <summary>
        /// Builds a reader over an empty in-memory index so searches return no hits instead of
        /// failing; the commit writes the empty index so IndexReader.Open has a segments file to
        /// read.
        /// </summary>
        private void setNullReader()
        {
            var dir = new RAMDirectory();
            var analyzer = InitFieldAnalyzerWrapper();
            var writer = new AdvancedIndexWriter(dir, analyzer, IndexWriter.MaxFieldLength.UNLIMITED);
            writer.Commit();
            writer.Dispose();
            _reader = new MultiReader(IndexReader.Open(dir, true));
            _searcher = new IndexSearcher(_reader);
        }

        /// <summary>
        /// Uses the current index searcher to execute search in the index.
        /// Current searcher currently supports range by the <see cref="IndexPartition"/> datetimeboundaries.
        /// This needs to be done in order to avoid reading in large amounts of data and search performance gains.
        /// </summary>
        public void UseSearcher(Action<IndexSearcher> searcherAction, DateTime dateFrom, DateTime dateTo)
        {
            var lockAcquired = false;
            try
            {
                // Waits at most _acquireTimeSpan; if DoStructureMaintenance holds the write lock
                // that long, the caller gets an exception rather than blocking.
                lockAcquired = _indexReaderWriterLock.TryEnterReadLock(_acquireTimeSpan);
                if (!lockAcquired)
                    throw new InvalidOperationException("Could not get a reader lock for the index");

                // Rebuilds _reader and _searcher for the requested days on every call. Callers
                // are serialized so that each uses the fields it built.
                lock (_readerSearcherSyncLock)
                {
                    modifyReaderAndSearcher(dateFrom, dateTo);
                    searcherAction(_searcher);
                }
            }
            finally
            {
                // Released only if acquired, so a timed-out attempt does not call ExitReadLock on
                // a lock it never entered.
                if (lockAcquired)
                    _indexReaderWriterLock.ExitReadLock();
            }
        }
        /// <summary>
        /// Same locking and per-call rebuild as UseSearcher, but hands the callback the MultiReader
        /// so it can read terms and counts directly.
        /// </summary>
        public void UseReader(Action<IndexReader> readerAction, DateTime dateFrom, DateTime dateTo)
        {
            var lockAcquired = false;
            try
            {
                lockAcquired = _indexReaderWriterLock.TryEnterReadLock(_acquireTimeSpan);
                if (!lockAcquired)
                    throw new InvalidOperationException("Could not get a reader lock for the index");

                lock (_readerSearcherSyncLock)
                {
                    modifyReaderAndSearcher(dateFrom, dateTo);
                    readerAction(_reader);
                }
            }
            finally
            {
                if (lockAcquired)
                    _indexReaderWriterLock.ExitReadLock();
            }
        }

        public long GetIndexSizeMB()
        {
            var indexDirInfo = new DirectoryInfo(_location);
            try
            {
                if (indexDirInfo.Exists)
                {
                    // Sums every file under the root, including partitions marked for deletion
                    // that have not been removed yet.
                    long sizeInBytes = indexDirInfo.EnumerateFiles("*.*", SearchOption.AllDirectories).Sum(file => file.Length);

                    // Integer division floors the result: 3,500,000 bytes gives 3417 KB and then 3
                    // MB, and anything under 1,048,576 bytes reports 0.
                    return sizeInBytes != 0 ? (sizeInBytes / 1024) / 1024 : 0;
                }
            }
            catch (Exception ex)
            {
                // Any I/O failure while enumerating is logged and the method falls back to 0.
                LogManager.WriteException(ex);
            }
            return 0;
        }

        public IndexStats GetIndexStats()
        {
            IndexStats stats = null;
            // The range from DateTime.MinValue to now selects every valid partition up to the
            // current day.
            UseReader(reader =>
            {
                var minEntryDatetime = DateTime.MinValue;
                // Terms positions the enumeration at the first term at or after the field name
                // alone, which is the first CreationTime term in term order; the field check
                // catches the case where the field has no terms and the enumeration landed on
                // another field.
                var term = reader.Terms(new Term("CreationTime")).Term;
                if (term != null && term.Field == "CreationTime")
                {
                    // The term is decoded from Lucene's prefix-coded long form and then converted
                    // by LuceneTimeHelper; if no term matched, the value stays DateTime.MinValue.
                    minEntryDatetime = LuceneTimeHelper.GetDateTimeFromLong(NumericUtils.PrefixCodedToLong(term.Text));
                }
                // Marks the value as UTC without shifting it.
                minEntryDatetime = DateTime.SpecifyKind(minEntryDatetime, DateTimeKind.Utc);
                stats = new IndexStats(reader.NumDocs(), GetIndexSizeMB(), minEntryDatetime);
            }, DateTime.MinValue, DateTime.Now);
            return stats;
        }

        public int GetTermFreq(Term term)
        {
            var result = 0;
            UseReader(reader =>
            {
                // DocFreq counts documents containing the term across all sub-readers, including
                // deleted ones not yet merged away.
                result = reader.DocFreq(term);
            }, DateTime.MinValue, DateTime.Now);
            return result;
        }

        /// <summary>
        /// Closes writers of days that ended more than _buffer before safeToCloseBeforeTime,
        /// rebuilds or reopens the reader and starts background deletion of renamed folders. For a
        /// partition ending at midnight, the writer closes once safeToCloseBeforeTime is after
        /// 00:10. If the write lock is not obtained within three minutes, nothing happens and no
        /// error is raised.
        /// </summary>
        public void DoStructureMaintenance(DateTime safeToCloseBeforeTime)
        {
            var lockAcquired = false;
            try
            {
                lockAcquired = _indexReaderWriterLock.TryEnterWriteLock(new TimeSpan(0,0,3,0));
                if(lockAcquired)
                { 
                    closePartitionWriters(_partitions.Values.Where(x => x.EndTime + _buffer < safeToCloseBeforeTime));
                    // When a writer was closed the dirty flag is set, so this rebuilds the reader
                    // rather than reopening it; a rebuild also renames outdated partitions through
                    // getValidPartitions.
                    ensureIndexReader();
                    // Runs after the reader rebuild so folders renamed during it are picked up in
                    // the same pass.
                    deleteOldPartitions();
                }
            }
            finally
            {
                if(lockAcquired)
                    _indexReaderWriterLock.ExitWriteLock();
            }
        }

        #region private

        /// <summary>
        /// Replaces the partition set with the dated folders currently on disk; folders with the _X
        /// suffix fail to parse and are left out.
        /// </summary>
        private void refreshPartitionsList()
        {
            var partitions = getPartitionList(PartitionKindEnum.Active);

            //Ensures that only 1 naming of the local variable can be performed by threads
            _partitions = partitions;
        }

        /// <summary>
        /// Lists subfolders of the root in name order and turns each yyyy-MM-dd name into a one-day
        /// partition starting at UTC midnight; names that do not parse are skipped. In
        /// MarkedForDeletion mode only names ending in _X are kept, with the suffix stripped before
        /// parsing, so a folder named for a day plus _X yields that day's partition.
        /// </summary>
        private Dictionary<DateTime, IndexPartition> getPartitionList(PartitionKindEnum kind)
        {
            var dirs = Directory.GetDirectories(_location);
            var partitions = new Dictionary<DateTime, IndexPartition>();
            foreach (var dir in dirs.OrderBy(x => x))
            {
                var date = Path.GetFileName(dir);

                if(kind == PartitionKindEnum.MarkedForDeletion)
                {
                    if (date == null || !date.EndsWith("_X")) continue;
                    date = date?.Remove(date.Length - 2, 2);
                }

                DateTime parsed;
                // AssumeUniversal with AdjustToUniversal gives a UTC-kind midnight, matching the
                // keys that ensurePartition builds from ToUniversalTime().Date.
                if (DateTime.TryParseExact(date, PartitionNameFormat, null, 
                    System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out parsed))
                {                    
                    var endDay = parsed.AddDays(PartitionSizeInDays);
                    partitions.Add(parsed, new IndexPartition(parsed, endDay));
                }
            }
            return partitions;
        }

        private IndexPartition findPartitionForTime(DateTime time)
        {
            
            // A time with Kind Unspecified is treated as local by ToUniversalTime, so the same
            // clock value can land in different days depending on the server's time zone; at
            // UTC+2, 01:00 local maps to 23:00 UTC of the previous day.
            if (_partitions.ContainsKey(time.ToUniversalTime().Date))
            {
                return _partitions[time.ToUniversalTime().Date];
            }
            return null;
        }

        /// <summary>
        /// Double-checked: the unlocked lookup serves the common case, and the second lookup under
        /// the lock stops two threads from creating the same day twice.
        /// </summary>
        private IndexPartition ensurePartition(DateTime time)
        {
            var partition = findPartitionForTime(time);
            if (partition != null)
                return partition;
            lock (this)
            {
                partition = findPartitionForTime(time);
                if (partition != null)
                    return partition;
                // create partition
                var utcDay = time.ToUniversalTime().Date;
                var dirName = getPartitionLocation(utcDay);
                // Creating the folder here lets a later refreshPartitionsList find the day even
                // before any document is committed.
                if (!Directory.Exists(dirName))
                    Directory.CreateDirectory(dirName);
                partition = new IndexPartition(utcDay, utcDay.AddDays(PartitionSizeInDays));
                //Both reading and writing are using partitions collection and need to rely on different thread behaviour. 
                //We should always assign new collection instance - in this case the writer thread
                var newPartitions = new Dictionary<DateTime, IndexPartition>(_partitions) {{time.ToUniversalTime().Date, partition}};
                //Ensures that only 1 naming of the local variable can be performed by threads
                _partitions = newPartitions;
                // Marks the reader stale so the next ensureIndexReader includes the new day.
                _indexReaderStructureIsDirty = true;
            }
            return partition;
        }

        private string getPartitionLocation(DateTime time)
        {
            return Path.Combine(_location, time.ToString(PartitionNameFormat));
        }

        #endregion
        /// <summary>
        /// The counter is incremented before the read-only check, so a rejected call on a read-only
        /// index is still counted. The document is buffered in the day's writer and becomes durable
        /// only after Commit.
        /// </summary>
        public void AddLoggedEvent(DateTime time, Document document)
        {
            if (CountEvents)
                Interlocked.Increment(ref _loggedEventsCount);
            if (_readOnly)
                throw new InvalidOperationException("This index is opened as readonly");
            var writer = ensurePartitionWriter(time);
            writer.AddDocument(document);
        }

        /// <summary>
        /// Opens at most one writer per partition, under lock(this) with a second check so
        /// concurrent first events for a day share one writer.
        /// </summary>
        private IndexWriter ensurePartitionWriter(DateTime time)
        {
            if (_readOnly)
                throw new InvalidOperationException("This index is opened as readonly");
            var partition = ensurePartition(time);
            
            //If writer exists this means that we already have acquired the lock in a previous thread and we are in multithreaded mode
            //so just return the already cerated writer instance.
            if (partition.ActiveWriter != null)
            {
                return partition.ActiveWriter;
            }

            lock (this)
            {
                if (partition.ActiveWriter != null)
                {
                    return partition.ActiveWriter;
                }
                var partLocation = getPartitionLocation(partition.StartTime);
                var analyzer = InitFieldAnalyzerWrapper();
                var fullPath = new DirectoryInfo(partLocation);
                var dir = FSDirectory.Open(fullPath);
                try
                {
                    // MaxFieldLength of 10000 caps how many terms of each field are indexed; later
                    // terms of a longer field are dropped.
                    var writer = new AdvancedIndexWriter(dir, analyzer, new IndexWriter.MaxFieldLength(10000));
                    writer.SetRAMBufferSizeMB(_indexingSettings.RAMBufferMB);
                    writer.MergeFactor = _indexingSettings.MergeFactor;
                    writer.SetMaxBufferedDocs(_indexingSettings.MaxDocumentsInBuffer);
                    // The segment size cap only applies when the writer uses the byte-size merge
                    // policy.
                    var logByteSizeMergePolicy = writer.MergePolicy as LogByteSizeMergePolicy;
                    if (logByteSizeMergePolicy != null)
                        logByteSizeMergePolicy.MaxMergeMB = _indexingSettings.MergeMaxSegmentMB;
                    var scheduler = (ConcurrentMergeScheduler) writer.MergeScheduler;
                    var concurrentMergeMaxThreads = _indexingSettings.MergeThreadsNo;
                    // A setting of 0 is raised to one merge thread.
                    if (concurrentMergeMaxThreads == 0)
                        concurrentMergeMaxThreads = 1;
                    scheduler.MaxThreadCount = concurrentMergeMaxThreads;

                    partition.ActiveWriter = writer;
                    // The new writer changes which reader the partition should use, so the reader
                    // structure is marked for rebuild.
                    _indexReaderStructureIsDirty = true;
                }
                catch (LockObtainFailedException)
                {
                    // Another writer already holds the Lucene write lock on this folder; the
                    // directory is released and the caller gets LuceneIndexInUseException.
                    dir.Dispose();
                    throw new LuceneIndexInUseException();
                }
            }
            return partition.ActiveWriter;
        }


        /// <summary>
        /// Closes every open writer and then disposes the current reader, searcher and cached
        /// per-day readers.
        /// </summary>
        public void Dispose()
        {
            closePartitionWriters(_partitions.Values);
            disposeReadResources();
        }

        /// <summary>
        /// Clears ActiveWriter after disposing, so a later event for the same day opens a fresh
        /// writer through ensurePartitionWriter.
        /// </summary>
        private void closePartitionWriters(IEnumerable<IndexPartition> partitions)
        {
            foreach (var indexPartition in partitions)
            {
                if (indexPartition.ActiveWriter != null)
                {
                    indexPartition.ActiveWriter.Dispose();
                    indexPartition.ActiveWriter = null;
                    _indexReaderStructureIsDirty = true;
                }
            }
        }

        private void ensureIndexLocation()
        {
            if (!Directory.Exists(_location))
                Directory.CreateDirectory(_location);
        }

        /// <summary>
        /// With no partitions it returns without touching the reader or LastIndexReopenUTC. A dirty
        /// structure or missing reader triggers a full rebuild over at most the seven newest valid
        /// partitions; otherwise the existing MultiReader is reopened, and only a changed instance
        /// replaces the old one. Failures are logged and rethrown.
        /// </summary>
        private void ensureIndexReader()
        {
            try
            {
                if(_partitions.Count == 0)
                    return;
                if (_reader == null || _indexReaderStructureIsDirty)
                {
                    disposeReadResources();

                    var filteredPartitions = getValidPartitions();
                    if (filteredPartitions.Count > 0)
                    {
                        //Use only the last 7 partitions in 1 reader
                        //Since the latest partitions will always be the ones to be most used
                        var limitedPartitions = new List<IndexPartition>();
                        filteredPartitions = filteredPartitions.OrderBy(x => x.StartTime).ToList();
                        // Walks from the newest partition back; with ten valid days this collects
                        // days 10 down to 4, and the Reverse below restores oldest-first order 4
                        // to 10.
                        for (int i = filteredPartitions.Count - 1; i >= 0; i--)
                        {
                            if (limitedPartitions.Count >= 7)
                                break;
                            limitedPartitions.Add(filteredPartitions[i]);
                        }
                        limitedPartitions.Reverse();
                        createReadersAndSearcher(limitedPartitions);
                    }
                    else
                        setNullReader();

                    _indexReaderStructureIsDirty = false;
                }
                else
                {
                    var oldReader = _reader;
                    // Reopen returns the same instance when nothing changed, so the comparison
                    // tells whether new resources must replace the old.
                    var reopenOperationResult = _reader.Reopen();
                    if (reopenOperationResult != oldReader)
                    {
                        disposeReadResources();
                        _reader = (MultiReader)reopenOperationResult;
                        _searcher = new IndexSearcher(_reader);
                    }
                }
                LastIndexReopenUTC = DateTime.UtcNow;
            }
            catch (Exception)
            {
                LogManager.WriteError("Error while ensuring index reader.");
                throw;
            }
        }

        /// <summary>
        /// Builds the reader from the valid partitions lying wholly inside the requested range;
        /// dateTo is used as given, without conversion to UTC. For dateFrom at 15:00 on day D and
        /// dateTo at 10:00 on day D+2, the bounds are D 00:00 and D+3 10:00, so days D, D+1 and D+2
        /// qualify and D+3 does not. If none qualifies the MultiReader is built over an empty
        /// array; if none is valid at all, the empty in-memory reader is used.
        /// </summary>
        private void modifyReaderAndSearcher(DateTime dateFrom, DateTime dateTo)
        {
            if (_partitions.Count == 0)
                return;

            var filteredPartitions = getValidPartitions().ToList();
            if (filteredPartitions.Count > 0)
            {
                var bottomBound = dateFrom.ToUniversalTime().Date;
                var upperBound = dateTo.AddDays(PartitionSizeInDays);

                // Sorted newest first; createReadersAndSearcher fills its array from the end, so
                // the final reader lists days oldest first.
                var filteredOn = filteredPartitions.Where(p => p.StartTime >= bottomBound && p.EndTime <= upperBound).OrderByDescending(p => p.EndTime).ToList();
                createReadersAndSearcher(filteredOn);
            }
            else
                setNullReader();
        }

        /// <summary>
        /// With retention on, a partition is valid when its day is no older than today minus
        /// DaysToKeepInIndex; with 30 days that is today and the 30 days before it. Outdated
        /// partitions with no open writer are renamed to the _X form and dropped from the
        /// dictionary; ones whose writer is still open stay in the dictionary but are left out of
        /// the result.
        /// </summary>
        private List<IndexPartition> getValidPartitions()
        {
            if(!_settingsProvider.IsDataRetentionEnabled())
                return _partitions.Values.ToList();

            var activePartitionsQuery = _partitions.Where(t => t.Key >= DateTime.UtcNow.Date.AddDays( - DaysToKeepInIndex)).Select(x => x.Value).ToList();

            var outdatedPartitions = _partitions.Values.Except(activePartitionsQuery).Where(x => x.ActiveWriter == null).ToList();
            foreach (var indexPartition in outdatedPartitions)
            {
                // The partition is dropped from the dictionary only after its directory has been
                // renamed. The dictionary is replaced, like in ensurePartition.
                if (markPartitionForDeletion(indexPartition))
                {
                    lock (this)
                    {
                        var newPartitions = new Dictionary<DateTime, IndexPartition>(_partitions);
                        newPartitions.Remove(indexPartition.StartTime);
                        _partitions = newPartitions;
                    }
                }
            }

            return activePartitionsQuery;
        }

        /// <summary>
        /// Reuses a cached reader per day when present, otherwise opens one under a per-day lock
        /// with a second cache check so two callers do not open the same day twice. A day without a
        /// writer is read from its folder read-only; a day with an open writer gets a reader from
        /// that writer. A cached reader is kept until disposeReadResources clears the cache, so
        /// later writes to that day are not seen through it until then.
        /// </summary>
        private void createReadersAndSearcher(List<IndexPartition> filteredPartitions)
        {
            var indexReaders = new IndexReader[filteredPartitions.Count];
            
            for (var i = 0; i < filteredPartitions.Count; i++)
            {
                IndexReader indexReader;
                var partition = filteredPartitions[i];
                if (_initializedReaders.TryGetValue(partition.StartTime, out indexReader))
                {
                    indexReaders[filteredPartitions.Count - i - 1] = indexReader;
                }
                else
                {
                    lock (getLockObject(partition.StartTime))
                    {
                        //Try getting the reader again after acquiring the lock
                        if (_initializedReaders.TryGetValue(partition.StartTime, out indexReader))
                        {
                            indexReaders[filteredPartitions.Count - i - 1] = indexReader;
                            continue;
                        }

                        if (partition.ActiveWriter == null)
                        {
                            var indexPath = getPartitionLocation(partition.StartTime);
                            try
                            {
                                FSDirectory directory = FSDirectory.Open(indexPath);
                                indexReader = IndexReader.Open(directory, true);
                            }
                            catch (Exception ex)
                            {
                                // The failure is written to the console and rethrown, so the
                                // search fails and nothing is cached for this day.
                                Console.WriteLine("Error while trying to initialize reader for partition " + indexPath);
                                Console.WriteLine(ex);
                                throw;
                            }
                        }
                        else
                        {
                            indexReader = partition.ActiveWriter.GetReader();
                        }

                        _initializedReaders.AddOrUpdate(partition.StartTime, indexReader, (key, oldValue) => indexReader);
                        indexReaders[filteredPartitions.Count - i - 1] = indexReader;
                    }
                }
            }
            var newReader = new MultiReader(indexReaders);
            _reader = newReader;
            _searcher = new IndexSearcher(newReader);
        }

        /// <summary>
        /// Returns the same object for a given day on every call, creating it under
        /// _lockObjectsSyncLock so two threads cannot get different objects for one day.
        /// </summary>
        private static object getLockObject(DateTime day)
        {
            object lockObject = null;
            if (_lockObjects.TryGetValue(day, out lockObject))
                return lockObject;
            lock (_lockObjectsSyncLock)
            {
                if (_lockObjects.TryGetValue(day, out lockObject))
                    return lockObject;
                lockObject = new object();
                _lockObjects.AddOrUpdate(day, lockObject, (key, oldValue) => lockObject);
                return lockObject;
            }
            
        }

        /// <summary>
        /// Disposes the current reader and searcher, then every cached per-day reader, and empties
        /// the cache so the next build opens fresh readers.
        /// </summary>
        private void disposeReadResources()
        {
            if (_reader != null)
            {
                _reader.Dispose();
                _searcher.Dispose();
                _reader = null;
                _searcher = null;
            }
            foreach (var reader in _initializedReaders.Values)
            {
                reader.Dispose();
            }
            _initializedReaders.Clear();
        }

        /// <summary>
        /// Renames the day's folder to the _X form so getPartitionList skips it as active and
        /// deleteOldPartitions can remove it. Returns true when the folder is already gone; a
        /// failed rename is logged and returns false, leaving the partition in the dictionary for a
        /// retry on the next call.
        /// </summary>
        private bool markPartitionForDeletion(IndexPartition partition)
        {
            var location = getPartitionLocation(partition.StartTime);
            try
            {
                if (Directory.Exists(location))
                    Directory.Move(location, location + "_X");
                return true;
            }
            catch(Exception ex)
            {
                LogManager.WriteException(ex, "Could not mark data for deletion:" + location);
            }
            return false;
        }

        /// <summary>
        /// The folder list is read on the calling thread while the write lock is held, but deletion
        /// runs on a background task that is not awaited, so DoStructureMaintenance returns before
        /// the folders are gone. IndexPartitionDeleted is raised on that task after each successful
        /// delete; an exception from a handler is caught and logged as a delete failure.
        /// </summary>
        private void deleteOldPartitions()
        {
            var partitionsToDelete = getPartitionList(PartitionKindEnum.MarkedForDeletion);
            Task.Run(() =>
                {
                    foreach (var partition in partitionsToDelete.Values)
                    {
                        var path = getPartitionLocation(partition.StartTime) + "_X";
                        if (Directory.Exists(path))
                        {
                            try
                            {
                                Directory.Delete(path, true);
                                IndexPartitionDeleted(this, new IndexPartitionDeletedEventArgs(partition.StartTime, partition.EndTime));
                            }
                            catch (Exception ex)
                            {
                                LogManager.WriteException(ex, "Could not delete old data from index, in location:" + path);
                            }
                        }
                    }
            });
        }

        /// <summary>
        /// Builds a new analyzer map on each call: stored string fields marked Index get
        /// lower-casing, those marked IndexWithStopAnalyze get the stop analyzer, and every other
        /// field falls back to StandardAnalyzer. Writers and the empty reader each get their own
        /// instance.
        /// </summary>
        public PerFieldAnalyzerWrapper InitFieldAnalyzerWrapper()
        {
            var version = Lucene.Net.Util.Version.LUCENE_30;

            var analyzer = new PerFieldAnalyzerWrapper(new StandardAnalyzer(version));
            var caseInsensitiveAnalyzer = new LowerCaseAnalyzer();
            foreach (var indexFieldDescriptor in IndexFieldDescriptors)
            {
                if ((indexFieldDescriptor.IndexFieldType == IndexFieldTypeEnum.String &&
                    indexFieldDescriptor.IsStored)
                    && indexFieldDescriptor.IndexFieldBehaviour != IndexFieldBehaviourEnum.DontIndex)
                {
                    if (indexFieldDescriptor.IndexFieldBehaviour == IndexFieldBehaviourEnum.Index)
                        analyzer.AddAnalyzer(indexFieldDescriptor.Name, caseInsensitiveAnalyzer);
                    if (indexFieldDescriptor.IndexFieldBehaviour == IndexFieldBehaviourEnum.IndexWithStopAnalyze)
                        analyzer.AddAnalyzer(indexFieldDescriptor.Name, new StopAnalyzer(version));
                }
            }
            return analyzer;
        }


        /// <summary>
        /// Commits every partition that has an open writer, making its buffered documents durable
        /// and visible to readers opened afterwards.
        /// </summary>
        public void Commit()
        {
            foreach (var indexPartition in _partitions.Values)
            {
                if(indexPartition.ActiveWriter != null)
                    indexPartition.ActiveWriter.Commit();
            };

        }
        /// <summary>
        /// Discards changes made since the last commit in every open writer.
        /// </summary>
        public void Rollback()
        {
            foreach (var indexPartition in _partitions.Values)
            {
                if (indexPartition.ActiveWriter != null)
                    indexPartition.ActiveWriter.Rollback();
            };

        }
        /// <summary>
        /// Count of AddLoggedEvent calls made while CountEvents was true, not the number of
        /// documents in the index.
        /// </summary>
        public int IndexWriterDocs { get { return _loggedEventsCount; } }
    }

}
