/*
 * Hands out integer ids from a database sequence in blocks. One call to the sequence gives a range
 * start, and the next idBucketSize ids are then served from memory under a lock. The cache keeps
 * one generator per sequence name, ignoring case, so every caller shares the same block and lock.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
	internal class EntityIdentityGeneratorCache : IEntityIdentityGeneratorCache
	{
		private readonly ConcurrentDictionary<string, EntityIdentityGenerator> _keyGenerators =
			new ConcurrentDictionary<string, EntityIdentityGenerator>(StringComparer.OrdinalIgnoreCase);

		public IEntityIdentityGenerator GetGenerator(string sequenceName, int idBucketSize)
		{
			// The factory uses the bucket size of the first caller. Later calls for the same name
			// get the existing generator, whatever size they pass.
			return _keyGenerators.GetOrAdd(sequenceName,
				sequence => new EntityIdentityGenerator(sequenceName, idBucketSize));
		}
	}

	internal class EntityIdentityGenerator : IEntityIdentityGenerator
	{
		private readonly string _sequenceName;
		private readonly int _idBucketSize;

		private readonly TimeSpan _lockTimeout = TimeSpan.FromSeconds(60);
		private readonly object _lock = new object();

		private int _currentRangeStart;
		/// <summary>
		/// Starting at int.MaxValue makes the first call fetch a range.
		/// </summary>
		private int _currentInsideRange = int.MaxValue;

		public EntityIdentityGenerator(string sequenceName, int idBucketSize)
		{
			_sequenceName = sequenceName;
			_idBucketSize = idBucketSize;
		}

		public int GetIdentity(PointDbContext dbContext)
		{
			var lockTaken = false;
			try
			{
				// A waiter gives up after 60 seconds and gets a TimeoutException.
				Monitor.TryEnter(_lock, _lockTimeout, ref lockTaken);
				
				if (!lockTaken)
				{
					throw new TimeoutException("Could not retrieve next id from Db sequence.");
				}

				// Example: with bucket size 10 and a sequence value of 100, the calls return 100
				// to 109. The eleventh call fetches a new start.
				if (_currentInsideRange >= _idBucketSize)
				{
					//no available id bucket
					var newRangeStart = getNextRangeStart(dbContext, _sequenceName);
					if (newRangeStart < _currentRangeStart)
					{
						throw new InvalidOperationException(
							"The new range start cannot possibly be lower than the previous one");
					}

					_currentRangeStart = newRangeStart;
					_currentInsideRange = 0;
				}

				var result = _currentRangeStart + _currentInsideRange;

				_currentInsideRange++;
				
				return result;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(_lock);
			}
		}

		private int getNextRangeStart(PointDbContext dbContext, string sequenceName)
		{
			// The name is put straight into the SQL text, so only word characters, dots and
			// brackets are allowed.
			if (sequenceName == null || !Regex.IsMatch(sequenceName, @"^[\w\.\[\]]+$"))
			{
				throw new ArgumentException("Invalid sequence name.", nameof(sequenceName));
			}

			// FirstOrDefault yields 0 if the query returns no row.
			return dbContext.Database.SqlQuery<int>($"SELECT NEXT VALUE FOR {sequenceName};")
				.FirstOrDefault();
		}
	}
}
