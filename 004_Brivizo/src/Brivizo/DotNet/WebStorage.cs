/*
 * Keeps string key–value pairs in a LiteDB collection in a file under the platform storage path,
 * in the manner of localStorage. Each thread opens its own connection, finalizer holder and
 * collection on first use of Storage or DB. Every instance member except Clear() reads that
 * thread's collection. Writes run in a Transaction that rolls back if an exception leaves it
 * uncommitted, and each write re-asserts a unique index on Key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;

namespace Brivizo.DotNet
{
	/// <summary>
	/// Wrapper class for localStorage.
	/// </summary>
	public class WebStorage
	{
		/// <summary>
		/// Document shape stored for each entry; LiteDB fills the int Id on insert, and Key is the
		/// field every lookup filters on.
		/// </summary>
		public class DBKvp
		{
			public int Id { get; set; }
			public string Key { get; set; }
			public string Value { get; set; }
		}

		/// <summary>
		/// Owns the thread's LiteDatabase. An explicit Dispose disposes it only once, while the
		/// finalizer path only drops the reference, since other managed objects may already be
		/// finalized by then.
		/// </summary>
		class DBFinalizer : IDisposable
		{
			LiteDatabase db;
			bool disposed;

			public DBFinalizer(LiteDatabase db)
			{
				this.db = db;
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			protected virtual void Dispose(bool disposing)
			{
				if (disposed)
				{
					return;
				}

				if (disposing)
				{
					db.Dispose();
				}

				db = null;
				disposed = true;
			}

			~DBFinalizer()
			{
				Dispose(false);
			}
		}

		static readonly string roamingPath = Platform.GetStoragePath("LandeRel");
		const string storageFile = "storage.db";
		const string storageName = "webStorage";

		/// <summary>
		/// "{0}" is replaced by the file path in OpenDB. Shared mode lets several connections open
		/// the same file, which the per-thread instances require. Keys compare by ordinal, so they
		/// are case-sensitive.
		/// </summary>
		static readonly Dictionary<string, string> connectionSettings = new Dictionary<string, string>()
		{
			{"Filename", "{0}"},
			{"Connection", "Shared"},
			{"Collation", "en-US/Ordinal"}
		};

		[ThreadStatic]
		static LiteDatabase _db;
		[ThreadStatic]
		static DBFinalizer _dbFinalizer;
		[ThreadStatic]
		private static ILiteCollection<DBKvp> collection;

		/// <summary>
		/// LiteDB 5 keeps the open transaction on the database; this gives it a disposable form
		/// that rolls back when disposed before Commit.
		/// </summary>
		sealed class Transaction : IDisposable
		{
			readonly LiteDatabase db;
			bool committed;

			public Transaction(LiteDatabase db)
			{
				this.db = db;
				db.BeginTrans();
			}

			public void Commit()
			{
				db.Commit();
				committed = true;
			}

			public void Dispose()
			{
				if (!committed)
					db.Rollback();
			}
		}

		#region Storage
		[ThreadStatic]
		static WebStorage _storage;

		WebStorage()
		{

		}

		/// <summary>
		/// The constructor is private, so this getter is the only way to get an instance. It opens
		/// the database first so that collection is set for the calling thread.
		/// </summary>
		public static WebStorage Storage
		{
			get
			{
				if (_storage == null)
				{
					OpenDB();

					_storage = new WebStorage();
				}

				return _storage;
			}
		}

		private static void OpenDB()
		{
			if (!StringExtensions.IsNullOrEmpty(roamingPath, false))
			{
				Directory.CreateDirectory(roamingPath);
			}

			// Join yields "Filename={0}; Connection=Shared; Collation=en-US/Ordinal", and Format
			// then puts the combined file path in place of {0}.
			_db = new LiteDatabase(
				String.Format(
					String.Join("; ", connectionSettings.Select(kvp => $"{kvp.Key}={kvp.Value}")),
					Path.Combine(roamingPath, storageFile)
				)
			);

			// Keeps leading and trailing spaces of stored strings instead of letting the mapper
			// trim them.
			_db.Mapper.TrimWhitespace = false;
			_db.UtcDate = true;
			_dbFinalizer = new DBFinalizer(_db);

			collection = _db.GetCollection<DBKvp>(storageName);
		}

		public static LiteDatabase DB
		{
			get
			{
				if (_db == null)
				{
					OpenDB();
				}

				return _db;
			}
		}
		#endregion

		#region Properties
		public void Clear()
		{
			DB.DropCollection(storageName);
		}

		public void Clear(string startsWith)
		{
			using (var trans = new Transaction(DB))
			{
				// ToList copies the matching keys before any delete runs, so the Find query is not
				// still being read. All deletes share one transaction, so an exception before
				// Commit removes none of them.
				foreach (var key in Keys(startsWith).ToList())
					collection.DeleteMany(x => x.Key == key);

				collection.EnsureIndex(x => x.Key, true);
				trans.Commit();
			}
		}

		public int Length
		{
			get { return collection.Count(); }
		}

		/// <summary>
		/// A missing key and a key stored with a null value both read as null.
		/// </summary>
		public string this[string key]
		{
			get
			{
				var item = collection.FindOne(x => x.Key == key);
				if (item == null)
				{
					return null;
				}

				return item.Value;
			}
			set
			{
				// Finding the key and then updating or inserting keeps one document per key, and
				// both steps commit together.
				using (var trans = new Transaction(DB))
				{
					var item = collection.FindOne(x => x.Key == key);
					if (item != null)
					{
						item.Value = value;
						collection.Update(item);
					}
					else
					{
						collection.Insert(new DBKvp()
						{
							Key = key,
							Value = value
						});
					}

					collection.EnsureIndex(x => x.Key, true);
					trans.Commit();
				}
			}
		}

		public void RemoveItem(string key)
		{
			using (var trans = new Transaction(DB)) {
				collection.DeleteMany(x => x.Key == key);
				collection.EnsureIndex(x => x.Key, true);
				trans.Commit();
			}
		}

		public bool HasKey(string key)
		{
			return collection.FindOne(x => x.Key == key) != null;
		}

		public IEnumerable<string> Keys()
		{
			foreach (var item in collection.FindAll())
			{
				yield return item.Key;
			}
		}

		/// <summary>
		/// Example: prefix "a_" lets the LIKE query return "abc", which the ordinal check then
		/// drops because its second character is not "_".
		/// </summary>
		public IEnumerable<string> Keys(string startsWith)
		{
			foreach (var item in collection.Find(x => x.Key.StartsWith(startsWith)))
			{
				// LiteDB 5 runs StartsWith as LIKE, where "_" and "%" match any text.
				if (item.Key.StartsWith(startsWith, StringComparison.Ordinal))
					yield return item.Key;
			}
		}
		#endregion
	}
}
