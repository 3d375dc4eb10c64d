/*
 * Builds a SQLite database for handheld use from the layers of an open map: it creates the
 * catalogue tables, records each layer and its fields, cuts every layer's geometry into compressed
 * tiles over several levels, and then copies attributes into one table per layer. Begin starts the
 * work on a new thread, and DoWorkAsync runs it in order: first preparation, then tiles, then
 * attributes, then symbol buffers. Tiles pass through a chain of queues, each drained by an
 * asynchronous delegate. The chain runs from reading features, to filling models, to packaging, to
 * compressing, to writing. Attributes pass through a similar two-stage chain. The pendingAbort
 * flag, the progress counters, the stopwatches and the log list are shared by the caller's thread,
 * the worker thread and the pool threads that run the stages.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

using City.Common;
using City.Data.Mobile;
using City.Data.Convert.Mobile.Properties;


namespace City.Data.Convert.Mobile
{
	/// <summary>
	/// Runs one conversion at a time per instance. Every queue stage reads pendingAbort, and Abort
	/// waits until the worker thread resets it.
	/// </summary>
	public class MobileConverter
	{
		/// <summary>
		/// The thread started by Begin. IsRunning reads its state, and the field is not cleared
		/// when the work ends.
		/// </summary>
		private Thread workingThread = null;
		/// <summary>
		/// Set by Abort and polled by the reading loops and the packaging loop. The worker resets
		/// it when it finishes, and that reset is what releases Abort's wait.
		/// </summary>
		private bool pendingAbort = false;
		/// <summary>
		/// Becomes true only at the end of a run that completed fully, just before Done(true) is
		/// raised.
		/// </summary>
		private bool lastSucceed = false;

		private MobileConvertOption options = null;
		/// <summary>
		/// Starts at 1 so that Progress has a non-zero total before DoWorkAsync sums the real
		/// object counts into it.
		/// </summary>
		private long totalVectorCount = 1;
		private long currentVectorCount = 0;
		private long totalAttributeCount = 1;
		private long currentAttributeCount = 0;

		private Stopwatch watchPrepare = new Stopwatch();
		private Stopwatch watchQueryVector = new Stopwatch();
		private Stopwatch watchReadVector = new Stopwatch();
		private Stopwatch watchInsertVector = new Stopwatch();
		private Stopwatch watchArrangeVector = new Stopwatch();
		private Stopwatch watchPackageVector = new Stopwatch();
		private Stopwatch watchCompressVector = new Stopwatch();
		private Stopwatch watchWriteVector = new Stopwatch();
		private Stopwatch watchReadAttributes = new Stopwatch();
		private Stopwatch watchConvertAttributes = new Stopwatch();
		private Stopwatch watchWriteAttributes = new Stopwatch();
		private Stopwatch watchWholeWork = new Stopwatch();

		/// <summary>
		/// Filled by WriteError, WriteWarning and WriteLog from any thread, so every access to it
		/// takes a lock on the list itself.
		/// </summary>
		List<MobileConverterLogItem> log = new List<MobileConverterLogItem>();

		public MobileConverter(MobileConvertOption options)
		{
			this.options = options;
		}

		public bool IsRunning
		{
			get
			{
				// Only the exact Running and WaitSleepJoin states count, so an unstarted or
				// stopped thread reports false.
				if (workingThread == null) return false;

				switch (workingThread.ThreadState)
				{
					case System.Threading.ThreadState.Running:
					case System.Threading.ThreadState.WaitSleepJoin:
						return true;
				}

				return false;
			}
		}

		public bool IsSucceed
		{
			get { return lastSucceed; }
		}

		public double Progress
		{
			get
			{
				// Each attribute row weighs three times a vector read. For example, 500 of 1000
				// vectors and 100 of 400 attributes give (500 + 300) / (1000 + 1200), about 0.36.
				// The result is capped at 1.0, and it is 0 until something is done.
				long weightedDone = currentVectorCount + currentAttributeCount * 3;
				long weightedTotal = totalVectorCount + totalAttributeCount * 3;
				if (weightedDone >= 1 && weightedTotal >= 1) return Math.Min(weightedDone * 1.0 / weightedTotal, 1.0);

				return 0.0;
			}
		}

		public MobileConverterLogItem[] Logs
		{
			get
			{
				lock (log)
				{
					// Returns a copy, so callers can enumerate it while worker threads keep adding
					// entries.
					return log.ToArray();
				}
			}
		}


		/// <summary>
		/// Returns the name unchanged. It is used both for the attribute table's name and for the
		/// xclsname in mpdb_fldinf, so any change here affects both places.
		/// </summary>
		public static string NormalizeLayerName(string layerName)
		{
			return layerName;
		}

		/// <summary>
		/// Returns the name unchanged. Its result appears both as the column name in CREATE TABLE
		/// and as the fieldname in mpdb_fldinf, so the two stay in step.
		/// </summary>
		public static string NormalizeFieldName(string fieldName)
		{
			return fieldName;
		}

		/// <summary>
		/// Wraps the name in double quotes and doubles any quote inside it, so a"b becomes "a""b"
		/// and can be used as a single SQL identifier.
		/// </summary>
		private static string QuoteIdentifier(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// Log is raised from whichever thread writes the entry, often a thread-pool thread running
		/// a stage. Done is raised from the worker thread.
		/// </summary>
		public event MobileConverterLog Log;
		public event MobileConverterDone Done;

		public void Begin()
		{
			// Resets the flags and stopwatches from the previous run before a new thread starts.
			// The current vector and attribute counters are not reset here.
			pendingAbort = false;
			lastSucceed = false;

			log.Clear();

			watchPrepare.Reset();
			watchQueryVector.Reset();
			watchReadVector.Reset();
			watchInsertVector.Reset();
			watchArrangeVector.Reset();
			watchPackageVector.Reset();
			watchCompressVector.Reset();
			watchWriteVector.Reset();
			watchReadAttributes.Reset();
			watchConvertAttributes.Reset();
			watchWriteAttributes.Reset();
			watchWholeWork.Reset();
			
			// Start is called without an argument, so DoWork receives null for state and does not
			// use it.
			workingThread = new Thread(new ParameterizedThreadStart(DoWork));
			workingThread.Start();
		}

		public bool Abort()
		{
			// Returns false at once when no work is running. Otherwise it sets the flag and blocks
			// the calling thread until the worker has wound down.
			if (!IsRunning) return false;

			pendingAbort = true;

			// Spins until the worker clears the flag, which DoWork does whenever the work ends.
			while (pendingAbort)
			{
				Thread.Sleep(1);
			}

			return true;
		}


		private void SQLiteExecuteNonQuery(SQLiteConnection connection, string commandText)
		{
			// Any failure is logged as a warning and swallowed, so a failing table script or DDL
			// statement does not stop the conversion.
			using (SQLiteCommand command = connection.CreateCommand())
			{
				try
				{
					command.CommandText = commandText;
					command.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					WriteWarning("SQLite 语句执行失败: " + commandText, e.Message);
				}
			}
		}

		/// <summary>
		/// Writes the single mpdb_gdbinfo row. DoWorkAsync passes options.Level - 5 as the level.
		/// </summary>
		private void SQLiteInsertGdbInfo(SQLiteConnection connection, int level, RectangleD bound)
		{
			using (SQLiteCommand command = connection.CreateCommand())
			{
				command.CommandText = @"
                    INSERT INTO mpdb_gdbinfo (FinalLevel, Envelop, SRS, storetype, version)
                    VALUES (@level, @bound, @srs, 0, 1)";

				byte[] buffer;
				// Packs the envelope as six little-endian doubles (48 bytes): minX, minY, 0, maxX,
				// maxY, 0. For example, X=100, Y=200, Width=50, Height=30 gives 100, 200, 0, 150,
				// 230, 0.
				using (MemoryStream stream = new MemoryStream())
				{
					using (BinaryWriter writer = new BinaryWriter(stream))
					{
						writer.Write(bound.X);
						writer.Write(bound.Y);
						writer.Write((double)0);
						writer.Write(bound.X + bound.Width);
						writer.Write(bound.Y + bound.Height);
						writer.Write((double)0);
					}

					buffer = stream.ToArray();
				}

				command.Parameters.AddWithValue("@level", level);
				command.Parameters.AddWithValue("@bound", buffer);
				command.Parameters.AddWithValue("@srs", new byte[928]);

				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Adds the mpdb_fcls row for one layer, using the id that DoWorkAsync has just assigned.
		/// Any layer that is neither a feature class nor an annotation class throws
		/// NotSupportedException, and that ends the whole run through DoWorkAsync's general catch.
		/// </summary>
		private void SQLiteInsertLayer(SQLiteConnection connection, MobileConvertLayerOption layerOption)
		{
			using (SQLiteCommand command = connection.CreateCommand())
			{
				command.CommandText = @"
                    INSERT INTO mpdb_fcls (id, name, aliasName, modelName, guid, ftype, createTime, modifyTime, scalex, Envelop, updateInfo)
                    VALUES (@id, @name, NULL, NULL, NULL, @ftype, @createTime, @modifyTime, @scalex, NULL, 0);";

				SpaceClass layerClass = new SpaceClass();
				layerClass.AttachHandle(layerOption.MapLayer.XClsHandle);

				short layerType;
				switch (layerClass.Type)
				{
					case SpaceType.SFeatureCls:
						switch (layerClass.GeomType)
						{
							case ClassGeomType.Point: layerType = 1; break;
							case ClassGeomType.Line: layerType = 2; break;
							case ClassGeomType.Polygon: layerType = 3; break;
							default: throw new NotSupportedException();
						}

						break;

					case SpaceType.AnnotationCls:
						layerType = 0;
						break;

					default:
						throw new NotSupportedException();
				}

				byte[] timeBuffer;
				using (MemoryStream stream = new MemoryStream())
				{
					using (BinaryWriter writer = new BinaryWriter(stream))
					{
						DateTime time = DateTime.Now;
						short timeTemp = 0;

						// Packs the month into bits 0 to 3, the day into bits 4 to 8 and the hour
						// into bits 10 to 14. For example, March 15 at 14 o'clock gives 3 | 240 |
						// 14336 = 14579.
						timeTemp |= (short)(time.Month << 0);
						timeTemp |= (short)(time.Day << 4);
						timeTemp |= (short)(time.Hour << 10);

						// The buffer is 10 bytes: a 2-byte year, the 2-byte packed value, 1 byte
						// for minute, 1 byte for second and a 4-byte millisecond.
						writer.Write((short)(time.Year));
						writer.Write(timeTemp);
						writer.Write((byte)(time.Minute));
						writer.Write((byte)(time.Second));
						writer.Write(time.Millisecond);
					}

					timeBuffer = stream.ToArray();
				}

				command.Parameters.AddWithValue("@id", layerOption.LayerId);
				command.Parameters.AddWithValue("@name", layerClass.Name);
				command.Parameters.AddWithValue("@ftype", layerType);
				command.Parameters.AddWithValue("@scalex", 1.0);
				// Creation time and modification time both receive the same buffer.
				command.Parameters.AddWithValue("@createTime", timeBuffer);
				command.Parameters.AddWithValue("@modifyTime", timeBuffer);

				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Creates the attribute table for one layer and fills mpdb_fldinf. It also stores the
		/// table name, the quoted column names and the source field indexes on the layer option,
		/// which SQLiteConvertAttributesDequeue later uses to build its INSERT statements. The
		/// method returns without doing any of this when the class handle is zero or not open.
		/// </summary>
		private void SQLiteInsertLayerFields(SQLiteConnection connection, MobileConvertLayerOption layerOption)
		{
			if (layerOption.MapLayer.XClsHandle == IntPtr.Zero) return;

			SpaceClass layerClass = new SpaceClass();
			layerClass.AttachHandle(layerOption.MapLayer.XClsHandle);
			if (!layerClass.IsOpened) return;

			List<string> inc = null;
			if (!string.IsNullOrEmpty(layerOption.IncludeFields))
			{
				// Splits only on a comma followed by a space, so "A,B" stays as one name. A null
				// or empty IncludeFields means no include filter is applied.
				inc = new List<string>(layerOption.IncludeFields.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries));
			}

			string layerName = NormalizeLayerName(layerOption.MapLayer.Name);
			// Any existing table of the same name is dropped first, so a re-run replaces the table
			// instead of adding to it.
			string createTableSql = "DROP TABLE IF EXISTS " + QuoteIdentifier(layerName) + ";";

			createTableSql += "\nCREATE TABLE " + QuoteIdentifier(layerName) + "\n(";
			createTableSql += "\n\t\"FID\" INT64 PRIMARY KEY";

			layerOption.attributeTableName = layerName;
			List<string> fieldNames = new List<string>();
			List<int> fieldIndexs = new List<int>();

			FieldCollection fields = layerClass.GetFields();
			// A field named GUID, in any letter case, skips both the hidden check and the include
			// check below. It is still dropped if its type has no mapping.
			string[] ignore = new string[] { "GUID" };
			List<Field> addedFileds = new List<Field>();

			for (int i = 0; i < fields.Count; i++)
			{
				Field field = fields[i];

				bool ignored = false;
				foreach (string x in ignore)
				{
					if (string.Compare(field.Name, x, true) == 0)
					{
						ignored = true;
						break;
					}
				}

				if (!ignored)
				{
					if (field.Hidden) continue;
					// Matching against IncludeFields is exact and case-sensitive.
					if (inc != null && inc.IndexOf(field.Name) < 0) continue;
				}

				// Field types without a mapping are skipped entirely. They get no column, no index
				// and no mpdb_fldinf row.
				string fieldType;
				switch (field.Type)
				{
					case FieldType.String: fieldType = "TEXT"; break;
					case FieldType.Byte: case FieldType.Int16: case FieldType.Int32: case FieldType.Int64: fieldType = "INTEGER"; break;
					case FieldType.DateTime: fieldType = "INT64"; break;
					case FieldType.Float: case FieldType.Double: case FieldType.Numeric: fieldType = "REAL"; break;
					case FieldType.Binary: case FieldType.Blob: fieldType = "BLOB"; break;
					default: continue;
				}

				string fieldName = QuoteIdentifier(NormalizeFieldName(field.Name));

				createTableSql += "\n\t, " + fieldName + " " + fieldType;
				fieldNames.Add(fieldName);
				// Stores the field's position in the class's own field list, not in this table.
				// fieldNames[k] and fieldIndexs[k] always describe the same field.
				fieldIndexs.Add(i);
                addedFileds.Add(field);
			}

			// Flag and GeoOff close every table. The attribute INSERT statements fill them with 0
			// and with the geometry offset blob.
			createTableSql += "\n\t, \"Flag\" INTEGER";
			createTableSql += "\n\t, \"GeoOff\" BLOB";
			createTableSql += "\n);";

			SQLiteExecuteNonQuery(connection, createTableSql);
			layerOption.attributeFieldNames = fieldNames.ToArray();
			layerOption.attributeFieldIndexs = fieldIndexs.ToArray();

			// FID is registered first, as an 8-byte Int64, and then every kept field follows in
			// column order.
			SQLiteInsertField(connection, layerOption.LayerId, layerName, "FID", FieldType.Int64, 8, 8, 0);
            foreach (Field field in addedFileds)
			{
				SQLiteInsertField(connection, layerOption.LayerId, layerName, NormalizeFieldName(field.Name), field.Type, field.FieldLength, field.MaskLength, field.Precision);
			}
		}

		/// <summary>
		/// Each failure is logged as a warning and does not stop the conversion. fieldType is
		/// stored as the enum's integer value.
		/// </summary>
		private void SQLiteInsertField(SQLiteConnection connection, short layerId, string layerName, string fieldName, FieldType fieldType, int fieldLength, int maskLength, int pointLength)
		{
			string commandText = @"INSERT INTO mpdb_fldinf (lyid, xclsname, fieldname, fieldtype, fieldoffset, fieldlength, msk_leng, point_leng, edit_enable, pt_flg, isnil, ptc_pos, isInherited)
                VALUES (@lyid, @xclsname, @fieldname, @fieldtype, NULL, @fieldlength, @msk_leng, @point_leng, NULL, NULL, 0, NULL, NULL);";

			using (SQLiteCommand command = connection.CreateCommand())
			{
				try
				{
					command.CommandText = commandText;
					command.Parameters.AddWithValue("@lyid", layerId);
					command.Parameters.AddWithValue("@xclsname", layerName);
					command.Parameters.AddWithValue("@fieldname", fieldName);
					command.Parameters.AddWithValue("@fieldtype", (int)fieldType);
					command.Parameters.AddWithValue("@fieldlength", fieldLength);
					command.Parameters.AddWithValue("@msk_leng", maskLength);
					command.Parameters.AddWithValue("@point_leng", pointLength);
					command.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					WriteWarning("SQLite 语句执行失败: " + commandText, e.Message);
				}
			}
		}

		private class SQLiteInsertVectorEntry
		{
			public short LayerId;
			public MobileDataSourceItem Item;

			public SQLiteInsertVectorEntry(short layerId, MobileDataSourceItem item)
			{
				this.LayerId = layerId;
				this.Item = item;
			}
		}

		private class SQLiteInsertModelEntry
		{
			public MobileModel Model;

			public SQLiteInsertModelEntry(MobileModel model)
			{
				this.Model = model;
			}
		}

		/// <summary>
		/// One tile's uncompressed package, on its way from the model stage to the compression
		/// stage.
		/// </summary>
		private class SQLiteCompressPackageEntry
		{
			public int Level;
			public short Row;
			public short Col;
			public byte[] Package;

			public SQLiteCompressPackageEntry(int level, short row, short col, byte[] package)
			{
				this.Level = level;
				this.Row = row;
				this.Col = col;
				this.Package = package;
			}
		}

		/// <summary>
		/// One tile's compressed pages, kept in order. The index of each page becomes the low part
		/// of the page's quadKey.
		/// </summary>
		private class SQLiteWritePackageEntry
		{
			public int Level;
			public short Row;
			public short Col;
			public byte[][] Pages;

			public SQLiteWritePackageEntry(int level, short row, short col, byte[][] pages)
			{
				this.Level = level;
				this.Row = row;
				this.Col = col;
				this.Pages = pages;
			}
		}

		private class SQLiteConvertAttributesEntry
		{
			public MobileDataSourceItem Item;

			public SQLiteConvertAttributesEntry(MobileDataSourceItem item)
			{
				this.Item = item;
			}
		}

		/// <summary>
		/// A complete INSERT statement. FID is carried only so that a failed write can be reported.
		/// </summary>
		private class SQLiteWriteAttributesEntry
		{
			public string CommandText;
			public long FID;

			public SQLiteWriteAttributesEntry(string commandText, long fid)
			{
				this.CommandText = commandText;
				this.FID = fid;
			}
		}

		/// <summary>
		/// These signatures match the stage methods below. BeginInvoke runs a stage asynchronously,
		/// and the producer waits for it through AsyncWaitHandle.
		/// </summary>
		private delegate void SQLiteInsertVectorToModelDequeueAsyncCaller(SQLiteConnection connection, MobileModel model, MobileConvertLayerOption layerOption, ConcurrentQueue<SQLiteInsertVectorEntry> workingQueue);
		private delegate void SQLiteInsertVectorToModelsDequeueAsyncCaller(SQLiteConnection connection, List<MobileModel> models, MobileConvertLayerOption layerOption, ConcurrentQueue<SQLiteInsertVectorEntry> workingQueue);
		private delegate void SQLiteInsertModelDequeueAsyncCaller(SQLiteConnection connection, MobileModel mainModel, ConcurrentQueue<SQLiteInsertModelEntry> workingQueue);
		private delegate void SQLiteCompressPackageDequeueAsyncCaller(SQLiteConnection connection, ConcurrentQueue<SQLiteCompressPackageEntry> workingQueue);
		private delegate void SQLiteWritePackageDequeueAsyncCaller(SQLiteConnection connection, ConcurrentQueue<SQLiteWritePackageEntry> writePackageQueue);
		private delegate void SQLiteConvertAttributesDequeueAsyncCaller(SQLiteConnection connection, MobileConvertLayerOption layerOption, MobileVectorLocation vectorLocation, IntPtr attributeStruct, ConcurrentQueue<SQLiteConvertAttributesEntry> workingQueue);
		private delegate void SQLiteWriteAttributesDequeueAsyncCaller(SQLiteConnection connection, MobileConvertLayerOption layerOption, ConcurrentQueue<SQLiteWriteAttributesEntry> workingQueue);

		/// <summary>
		/// Appends each queued item to one model and then disposes it. A null from Dequeue marks
		/// the end of input.
		/// </summary>
		private void SQLiteInsertVectorToModelDequeue(SQLiteConnection connection, MobileModel model, MobileConvertLayerOption layerOption, ConcurrentQueue<SQLiteInsertVectorEntry> workingQueue)
		{
			try
			{
				while (true)
				{
					SQLiteInsertVectorEntry entry = workingQueue.Dequeue();
					if (entry == null) break;

					watchInsertVector.Start();
					AppendItemToModel(entry.LayerId, entry.Item, model, layerOption);
					watchInsertVector.Stop();
					entry.Item.Dispose();
				}
			}
			catch (Exception e)
			{
				// After a failure the stage calls DequeueBreak. Elsewhere in this class, producers
				// treat a false result from Enqueue as that break.
				WriteWarning("插入矢量数据异常中断", e.Message);
				workingQueue.DequeueBreak();
			}
		}

		/// <summary>
		/// Works like the single-model consumer, but appends each item to every model in the list.
		/// RecursiveInsertVectors starts this stage once for each layer of each bottom-level block.
		/// </summary>
		private void SQLiteInsertVectorToModelsDequeue(SQLiteConnection connection, List<MobileModel> models, MobileConvertLayerOption layerOption, ConcurrentQueue<SQLiteInsertVectorEntry> workingQueue)
		{
			try
			{
				while (true)
				{
					SQLiteInsertVectorEntry entry = workingQueue.Dequeue();
					if (entry == null) break;

					watchInsertVector.Start();
					AppendItemToModels(entry.LayerId, entry.Item, models, layerOption);
					watchInsertVector.Stop();
					entry.Item.Dispose();
				}
			}
			catch (Exception e)
			{
				WriteWarning("插入矢量数据异常中断", e.Message);
				workingQueue.DequeueBreak();
			}
		}

		/// <summary>
		/// Drains finished block models, orders them, links neighbouring tiles through two rotating
		/// partial models and packages their tiles. It starts the compression stage first and, in
		/// the finally block, waits for it. Because compression in turn waits for writing, every
		/// tile has been written or dropped by the time this method returns.
		/// </summary>
		private void SQLiteInsertModelDequeue(SQLiteConnection connection, MobileModel mainModel, ConcurrentQueue<SQLiteInsertModelEntry> workingQueue)
		{
			SQLiteCompressPackageDequeueAsyncCaller delegateInstance = new SQLiteCompressPackageDequeueAsyncCaller(SQLiteCompressPackageDequeue);
			ConcurrentQueue<SQLiteCompressPackageEntry> compressPackageQueue = new ConcurrentQueue<SQLiteCompressPackageEntry>(32);
			IAsyncResult asyncResult = delegateInstance.BeginInvoke(connection, compressPackageQueue, null, null);

			// left and right are created from the bottom-level model with a null range. They live
			// only for the length of this stage.
			MobileModel left = mainModel.AllocPartial(null);
			MobileModel right = mainModel.AllocPartial(null);

			try
			{
				while (true)
				{
					SQLiteInsertModelEntry entry = workingQueue.Dequeue();
					if (entry == null)
					{
						// At the end of input, any tiles still held in left have not been linked
						// to a neighbour. They are reported, their incomplete links are dropped,
						// and they are written anyway, unless an abort is pending.
						if (!pendingAbort && left.GridCount > 0)
						{
							WriteWarning(string.Format("有 {0} 张瓦片缺少邻接关系。", left.GridCount), null);
							left.DropBadConnections();
							SQLiteInsertModel(left, compressPackageQueue);
						}

						left.Dispose();
						right.Dispose();
						break;
					}

					watchArrangeVector.Start();
					entry.Model.SortVectors();
					// Only models that report AllowConnections take part in linking. DoWorkAsync
					// sets this on the bottom-level model.
					if (entry.Model.AllowConnections)
					{
						entry.Model.BuildConnections(left);
						left.BuildConnections(right);
						
						// After the swap, right holds the partial that has just been linked with
						// the entry, and its tiles are written after the entry's own. The other
						// partial becomes the next left.
						MobileModel t = left;
						left = right;
						right = t;
					}
					watchArrangeVector.Stop();


					SQLiteInsertModel(entry.Model, compressPackageQueue);
					// The stage owns every model it dequeues and disposes each one once its tiles
					// are packaged.
					entry.Model.Dispose();

					SQLiteInsertModel(right, compressPackageQueue);
				}
			}
			catch (Exception e)
			{
				WriteError("矢量瓦片生成队列被迫停止", e.Message);
				workingQueue.DequeueBreak();
			}
			finally
			{
				compressPackageQueue.EnqueueEnd();
				asyncResult.AsyncWaitHandle.WaitOne();
			}
		}

		private void SQLiteInsertModel(MobileModel mobileModel, ConcurrentQueue<SQLiteCompressPackageEntry> compressQueue)
		{
			// For each grid cell it turns the model's content into a package, frees it in the
			// model and hands it to compression. It stops quietly when an abort is pending.
			GridId[] gridIds = mobileModel.GridIds;

			foreach (GridId gridId in gridIds)
			{
				if (pendingAbort) return;

				byte[] package;

				try
				{
					watchPackageVector.Start();
					package = mobileModel.GetPackage(gridId.Row, gridId.Col);
					// Empty tiles are skipped, so compression never receives a zero-length
					// package.
					if (package == null || package.Length < 1)
					{
						watchPackageVector.Stop();
						continue;
					}
					mobileModel.FreePackage(gridId.Row, gridId.Col);
					watchPackageVector.Stop();
				}
				catch (Exception e)
				{
					// A tile that fails to package is freed, logged with its level, row and
					// column, and skipped. The other tiles go on.
					mobileModel.FreePackage(gridId.Row, gridId.Col);
					WriteWarning(string.Format("生成矢量瓦片时发生异常, 已跳过: {0} 级 {1} 行 {2} 列", mobileModel.Level, gridId.Row, gridId.Col), e.Message + "\r\n" + e.StackTrace);
					continue;
				}

				// A refused enqueue means the compression stage has broken. The exception ends the
				// caller's loop through its catch block.
				if (!compressQueue.Enqueue(new SQLiteCompressPackageEntry(mobileModel.Level, gridId.Row, gridId.Col, package)))
					throw new Exception("矢量瓦片压缩队列中断");
			}
		}

		/// <summary>
		/// Second stage of the tile chain. It splits and compresses each package and passes the
		/// pages to the writing stage, which it starts first and waits for in its finally block.
		/// </summary>
		private void SQLiteCompressPackageDequeue(SQLiteConnection connection, ConcurrentQueue<SQLiteCompressPackageEntry> workingQueue)
		{
			SQLiteWritePackageDequeueAsyncCaller delegateInstance = new SQLiteWritePackageDequeueAsyncCaller(SQLiteWritePackageDequeue);
			ConcurrentQueue<SQLiteWritePackageEntry> writePackageQueue = new ConcurrentQueue<SQLiteWritePackageEntry>(32);
			IAsyncResult asyncResult = delegateInstance.BeginInvoke(connection, writePackageQueue, null, null);

			try
			{
				while (true)
				{
					// A null entry means the model stage has called EnqueueEnd.
					SQLiteCompressPackageEntry entry = workingQueue.Dequeue();
					if (entry == null) break;

					// The package is cut into 64 KiB pages, the last one partial, and every page is
					// compressed, so a 200000-byte package yields 4 pages, the last of 3392 bytes.
					int splitNum = (entry.Package.Length + 65535) / 65536;

					watchCompressVector.Start();
					byte[][] pages = new byte[splitNum][];

					for (int i = 0; i < splitNum; i++)
					{
						pages[i] = MobileCompression.Compress(entry.Package, i * 65536, Math.Min(65536, entry.Package.Length - i * 65536));
					}

					watchCompressVector.Stop();

					if (!writePackageQueue.Enqueue(new SQLiteWritePackageEntry(entry.Level, entry.Row, entry.Col, pages)))
						throw new Exception("写入瓦片队列中断");
				}
			}
			catch (Exception e)
			{
				WriteWarning("压缩分包异常中断", e.Message);
				workingQueue.DequeueBreak();
			}
			finally
			{
				writePackageQueue.EnqueueEnd();
				asyncResult.AsyncWaitHandle.WaitOne();
			}
		}

		/// <summary>
		/// Writes every page of every tile inside one transaction that belongs to this stage. The
		/// transaction is committed in the finally block, even after a failure, so the rows already
		/// written are kept.
		/// </summary>
		private void SQLiteWritePackageDequeue(SQLiteConnection connection, ConcurrentQueue<SQLiteWritePackageEntry> writePackageQueue)
		{
			SQLiteTransaction transaction = connection.BeginTransaction();

			try
			{
				while (true)
				{
					SQLiteWritePackageEntry entry = writePackageQueue.Dequeue();
					if (entry == null) break;

					watchWriteVector.Start();

					using (SQLiteCommand command = connection.CreateCommand())
					{
						command.CommandText = "INSERT INTO mpdb_geodata (quadKey, data) VALUES (@quadKey, @data)";

						for (int i = 0; i < entry.Pages.Length; i++)
						{
							// The level sits in the bits from 58 up, the column from bit 32, the
							// row from bit 16, and the page index in the low 16 bits. For example,
							// level 3, column 5, row 7, page 1 gives 0x0C00000500070001.
							long quadKey = ((long)entry.Level << 58) | ((long)entry.Col << 32) | ((long)entry.Row << 16) | (uint)i;

							command.Parameters.AddWithValue("@quadKey", quadKey);
							command.Parameters.AddWithValue("@data", entry.Pages[i]);

							try
							{
								// A failed page is logged and skipped. The remaining pages and
								// tiles are still written.
								command.ExecuteNonQuery();
							}
							catch (Exception e)
							{
								WriteWarning(string.Format("瓦片写入失败: {0} 级 {1} 行 {2} 列 {3} 页", entry.Level, entry.Row, entry.Col, i), e.Message);
							}
						}
					}

					watchWriteVector.Stop();
				}
			}
			catch (Exception e)
			{
				WriteWarning("写入瓦片异常中断", e.Message);
				writePackageQueue.DequeueBreak();
			}
			finally
			{
				transaction.Commit();
				transaction.Dispose();
			}
		}

		/// <summary>
		/// Turns each attribute item into an INSERT statement for the layer's table and passes it
		/// to the writing stage. This stage takes ownership of attributeStruct and frees it in its
		/// finally block, so the caller must not free or reuse it.
		/// </summary>
		private void SQLiteConvertAttributesDequeue(SQLiteConnection connection, MobileConvertLayerOption layerOption, MobileVectorLocation vectorLocation, IntPtr attributeStruct, ConcurrentQueue<SQLiteConvertAttributesEntry> convertAttributesQueue)
		{
			SQLiteWriteAttributesDequeueAsyncCaller delegateInstance = new SQLiteWriteAttributesDequeueAsyncCaller(SQLiteWriteAttributesDequeue);
			ConcurrentQueue<SQLiteWriteAttributesEntry> writeAttributesQueue = new ConcurrentQueue<SQLiteWriteAttributesEntry>(32);
			IAsyncResult asyncResult = delegateInstance.BeginInvoke(connection, layerOption, writeAttributesQueue, null, null);

			// Column order comes from attributeFieldNames, so the value list that
			// BuildSQLiteInsertAttributeCommand returns for attributeFieldIndexs must follow the
			// same order.
			string commandFormat = "INSERT INTO " + QuoteIdentifier(layerOption.attributeTableName) + " (\"FID\"," + string.Join(",", layerOption.attributeFieldNames) + ",\"Flag\",\"GeoOff\") VALUES ({0},{1},0,{2});";
			string commandFormatNoAtts = "INSERT INTO " + QuoteIdentifier(layerOption.attributeTableName) + " (\"FID\",\"Flag\",\"GeoOff\") VALUES ({0},0,{1});";

			try
			{
				while (true)
				{
					SQLiteConvertAttributesEntry entry = convertAttributesQueue.Dequeue();
					if (entry == null) break;

					watchConvertAttributes.Start();
					StringBuilder offStrBuilder = new StringBuilder();
					// GeoOff is looked up by layer id and FID in the location table that was
					// filled while the tiles were built. A missing entry becomes SQL NULL.
					byte[] vectorOff = vectorLocation.Get(layerOption.LayerId, entry.Item.FID);
					if (vectorOff == null)
					{
						offStrBuilder.Append("NULL");
					}
					else
					{
						// Written as a SQL hex blob literal. For example, the bytes 01 and AB
						// become X'01AB'.
						offStrBuilder.Append("X'");
						foreach (byte b in vectorOff)
						{
							offStrBuilder.Append(b.ToString("X2"));
						}
						offStrBuilder.Append("'");
					}

					string sqlString;
					try
					{
						string attributes = MobileDataSource.BuildSQLiteInsertAttributeCommand(attributeStruct, entry.Item.Attributes, layerOption.attributeFieldIndexs);
						// An empty attribute string switches to the form that has only FID, Flag
						// and GeoOff.
						if (string.IsNullOrEmpty(attributes))
							sqlString = string.Format(commandFormatNoAtts, entry.Item.FID, offStrBuilder);
						else
							sqlString = string.Format(commandFormat, entry.Item.FID, attributes, offStrBuilder);
					}
					catch (Exception e)
					{
						// An item that fails conversion is disposed and skipped. The remaining
						// items are still converted.
						WriteWarning("属性转换时发生异常", e.Message);
						entry.Item.Dispose();
						continue;
					}

					watchConvertAttributes.Stop();

					// A refused enqueue breaks this stage's own input queue too, so the producer
					// in DoWorkAsync sees the failure and throws MobileConverterFailException.
					if (!writeAttributesQueue.Enqueue(new SQLiteWriteAttributesEntry(sqlString, entry.Item.FID)))
					{
						convertAttributesQueue.DequeueBreak();
						throw new Exception("属性写入队列中断");
					}

					entry.Item.Dispose();
				}
			}
			catch (Exception e)
			{
				WriteError("属性转换异常中断", e.Message);
			}
			finally
			{
				// Closing the write queue and waiting for it before freeing the struct ensures
				// that every statement built from it has been executed.
				writeAttributesQueue.EnqueueEnd();
				asyncResult.AsyncWaitHandle.WaitOne();

				MobileDataSource.FreeStructStatic(attributeStruct);
			}
		}

		/// <summary>
		/// Executes one layer's INSERT statements in a single transaction. The transaction is
		/// committed in the finally block, so the rows written before a failure remain.
		/// </summary>
		private void SQLiteWriteAttributesDequeue(SQLiteConnection connection, MobileConvertLayerOption layerOption, ConcurrentQueue<SQLiteWriteAttributesEntry> workingQueue)
		{
			SQLiteTransaction transaction = connection.BeginTransaction();

			try
			{
				while (true)
				{
					SQLiteWriteAttributesEntry entry = workingQueue.Dequeue();
					if(entry == null) break;

					watchWriteAttributes.Start();

					try
					{
						using (SQLiteCommand command = connection.CreateCommand())
						{
							command.CommandText = entry.CommandText;
							command.ExecuteNonQuery();
						}
					}
					catch (Exception e)
					{
						WriteWarning(string.Format("属性写入失败: 图层 {0} FID {1}", layerOption.MapLayer.Name, entry.FID), e.Message);
					}

					watchWriteAttributes.Stop();
					// Counted even when the INSERT failed, so Progress reflects rows attempted
					// rather than rows stored.
					currentAttributeCount++;
				}
			}
			catch (Exception e)
			{
				WriteError("写入属性异常中断", e.Message);
			}
			finally
			{
				transaction.Commit();
				transaction.Dispose();
			}
		}

		private void SQLiteUpdateSymbolBuffer(SQLiteConnection connection, short type, byte[] buffer)
		{
			using (SQLiteCommand command = connection.CreateCommand())
			{
                // Rows 1, 2 and 3 receive the point, line and polygon symbol buffers. The UPDATE
                // changes nothing if no row has that rowid.
                command.CommandText = "UPDATE mpdb_dispinfo SET Info = @info WHERE _ROWID_ = " + type;
				command.Parameters.AddWithValue("@info", buffer);
				command.ExecuteNonQuery();
			}
		}

		private void WriteError(string caption, string message)
		{
			MobileConverterLogItem logItem = new MobileConverterLogItem(MobileConverterLogLevel.Error, caption, message);
			lock (log)
			{
				log.Add(logItem);
			}
			// The handler runs on the thread that logged the entry, which may be a thread-pool
			// thread.
			if (Log != null) Log(logItem);
		}

		private void WriteWarning(string caption, string message)
		{
			MobileConverterLogItem logItem = new MobileConverterLogItem(MobileConverterLogLevel.Warning, caption, message);
			lock (log)
			{
				log.Add(logItem);
			}
			if (Log != null) Log(logItem);
		}

		private void WriteStatus(string text)
		{
			// Status messages are only raised as events. They are not kept in the log list.
			if (Log != null) Log(new MobileConverterLogItem(MobileConverterLogLevel.Status, text, null));
		}

		private void WriteLog(string text)
		{
			// Plain log entries are only stored. They raise no event.
			MobileConverterLogItem logItem = new MobileConverterLogItem(MobileConverterLogLevel.Log, text, null);
			lock (log)
			{
				log.Add(logItem);
			}
		}

		private void RaiseDone(bool succeed)
		{
			if (Done != null) Done(succeed);
		}

		private void DoWork(object state)
		{
			try
			{
				DoWorkAsync();
			}
			catch (Exception e)
			{
				WriteError("裁剪过程中断: " + e.Message, e.StackTrace);
				// Reached only when an exception escapes DoWorkAsync's own handlers.
				RaiseDone(false);
			}
			finally
			{
				// Whatever way the work ends, a pending abort is answered so Abort returns.
				pendingAbort = false;
			}
		}

		private void DoWorkAsync()
		{
			watchWholeWork.Start();
			watchPrepare.Start();

			WriteStatus("正在准备数据");

			// 手持端数据库
			string dbPath = System.IO.Path.Combine(options.SavePath, options.Name + "\\" + options.Name + ".db");
			// The database is placed in a folder named after options.Name inside SavePath, and the
			// file has the same name with a .db extension.
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(dbPath));
			SQLiteConnection connection = new SQLiteConnection();

			IAsyncResult asyncResult = null;
            

			WriteLog(string.Format("Map 文档位置: {0}", options.MapPath));
			WriteLog(string.Format("DB 保存位置: {0}", dbPath));

			try
			{
				// An existing database is deleted first. If deleting or opening fails, the run
				// ends with Done(false) before any table is created.
				if (File.Exists(dbPath)) File.Delete(dbPath);
				connection.ConnectionString = string.Format("Data Source={0}", dbPath);
				connection.Open();
			}
			catch (Exception e)
			{
				watchWholeWork.Stop();
				WriteError("无法创建手持端数据: " + dbPath, e.Message);
				RaiseDone(false);
				return;
			}
			

			//==========================================================
			//  Create main sql tables
			//==========================================================

			try
			{
				// The table scripts, the gdbinfo row, and all layer and field rows are inside this
				// transaction, which is committed only after the layer loop.
				SQLiteTransaction sqlTransaction = connection.BeginTransaction();
				SQLiteExecuteNonQuery(connection, Resources.mpdb_dispinfo);
				SQLiteExecuteNonQuery(connection, Resources.mpdb_fcls);
				SQLiteExecuteNonQuery(connection, Resources.mpdb_fldinf);
				SQLiteExecuteNonQuery(connection, Resources.mpdb_gdbinfo);
				SQLiteExecuteNonQuery(connection, Resources.mpdb_geodata);
				SQLiteExecuteNonQuery(connection, Resources.mpdb_geodata1);

				// Levels are five below the requested cut level. The physical levels then step
				// down by 4 from there.
				short initialLevel = (short)(options.Level - 5);
				SQLiteInsertGdbInfo(connection, initialLevel, options.Map.Bound);

				WriteLog(string.Format("裁剪级数: {0}", options.Level));

				//==========================================================
				//  Creates rendring engine, symbol cache buffer and model
				//==========================================================

				MobileSymbolize symbolize = new MobileSymbolize();
				// Shared by all models. During tiling it records a geometry location per layer and
				// FID, and the attribute stage later reads those locations back.
				MobileVectorLocation vectorLocation = new MobileVectorLocation();
				MobileLayerInfo layerInfo = new MobileLayerInfo();

				// 物理级数
				List<MobileModel> physicalLevelModels = new List<MobileModel>();
				List<string> levelsTemp = new List<string>();

				// 创建物理级的裁剪内存区域
				while (initialLevel >= 0)
				{
					// For example, Level 14 gives physical levels 9, 5 and 1, and Level 12 gives 7
					// and 3. With a Level below 5 no model is created, and indexing the empty list
					// below throws.
					levelsTemp.Add(initialLevel.ToString());

					RectangleD bound = options.Map.Bound;
					MobileModel model = new MobileModel(
						new Point2D(bound.X, bound.Y),
						new Envelope(bound.X, bound.Y, bound.X + bound.Width, bound.Y + bound.Height),
						initialLevel,
						symbolize,
						vectorLocation);

					// Lower levels filter more: levels 9, 5 and 1 get 2, 6 and 10, and level 11 or
					// higher gets 1.
					model.FilterSize = Math.Max(1.0, 11 - initialLevel);
					physicalLevelModels.Add(model);
					initialLevel -= 4;
				}

				WriteLog(string.Format("物理级数: {0}, 包含: ({1})", physicalLevelModels.Count, string.Join(" ", levelsTemp.ToArray())));

				// 启用最低级的动态排布
				MobileModel bottomLevel = physicalLevelModels[0];
				// The first model has the largest level number, and it is the one that
				// RecursiveInsertVectors treats as its final step.
				bottomLevel.AllowConnections = true;
				bottomLevel.LayerInfo = layerInfo;
				WriteLog(string.Format("需要压缩: {0}", options.NeedCompress));


				// This count is used only for the log line. The loop below applies the same two
				// skips.
				short mapLayerCount = 0;
				foreach (MobileConvertLayerOption layer in options.LayerOptions)
				{
					if (layer.MapLayer.IsGroupLayer) continue;

					if (layer.MapLayer.XClsHandle == IntPtr.Zero)
					{
						continue;
					}

					mapLayerCount++;
				}

				WriteLog(string.Format("图层数量: {0}", mapLayerCount));

				// Ids start at 1 and are given only to layers that pass the group and handle
				// checks, so they stay consecutive.
				short newLayerId = 1;

				totalAttributeCount = 0;
				totalVectorCount = 0;

				// 处理所有图层
				foreach (MobileConvertLayerOption layer in options.LayerOptions)
				{
					if (pendingAbort) break;

					if (layer.MapLayer.IsGroupLayer) continue;

					if (layer.MapLayer.XClsHandle == IntPtr.Zero)
					{
						WriteWarning(string.Format("打开图层失败: {0}", layer.MapLayer.Name), null);
						continue;
					}

					layer.LayerId = newLayerId++;
					layer.SymbolScale = layer.MapLayer.SymbolScale;
					SQLiteInsertLayer(connection, layer);

					// 图层信息
					SpaceClass layerClass = new SpaceClass();
					// A failed attach is only logged, and the layer continues with the unattached
					// class.
					try
					{
						layerClass.AttachHandle(layer.MapLayer.XClsHandle);
					}
					catch (Exception e)
					{
						WriteWarning(string.Format("打开图层失败: {0}", layer.MapLayer.Name), e.Message);
					}

					long objectCount = layerClass.ObjectCount;
					totalVectorCount += objectCount;


					layer.relatedModels = new List<MobileModel>();
					layer.relatedLevels = new List<short>();

					foreach (MobileModel model in physicalLevelModels)
					{
						// A layer whose minimum and maximum scales are both 0 joins every physical
						// level. Otherwise it joins each level whose scale range overlaps its own.
						if (layer.MapLayer.MinScale == 0 && layer.MapLayer.MaxScale == 0)
						{
							layer.relatedModels.Add(model);
							layer.relatedLevels.Add(model.Level);
							continue;
						}

						if (layer.MapLayer.MinScale <= model.MaxScale && layer.MapLayer.MaxScale >= model.MinScale)
						{
							layer.relatedModels.Add(model);
							layer.relatedLevels.Add(model.Level);
						}
					}


					// 属性
					if (layer.NeedAtt)
					{
						// Attribute layers get their table, their share of the attribute total, a
						// slot in the location table and a flag in the layer info.
						SQLiteInsertLayerFields(connection, layer);

						totalAttributeCount += objectCount;
						vectorLocation.AddLayer(layer.LayerId);

						layerInfo.Set(layer.LayerId, true);
					}


					// 动态注记
					if (layer.MapLayer.DynamicLabel)
					{
						// The label fields widen the spatial query in RecursiveInsertVectors, and
						// the label items shape the label text in AppendItemToModel(s).
						DynamicLabelInfo dynLbInfo = layer.MapLayer.DynamicLabelInfo;
						layer.labelFields = dynLbInfo.LabelFields;
						layer.labelItems = dynLbInfo.LabelItems;
					}


					WriteLog(string.Format("{0:D2}: {1}, 显示比: ({3}-{4}), 记录数: {5}, 转空间: {6}, 转属性: {7}, 转动态注记: {8}",
						layer.LayerId,
						layer.MapLayer.Name,
						layer.MapLayer.Type,
						layer.MapLayer.MinScale,
						layer.MapLayer.MaxScale,
						objectCount,
						layer.relatedLevels.Count > 0,
						layer.NeedAtt,
						layer.MapLayer.DynamicLabel)
					);

					layerClass.Dispose();
				}

				// Commits the catalogue tables and the layer and field rows together.
				sqlTransaction.Commit();



				if (pendingAbort) throw new MobileConverterAbortException();
				watchPrepare.Stop();

				WriteStatus(string.Format("正在裁剪..."));



				// 递归裁剪所有矢量数据

				SQLiteInsertModelDequeueAsyncCaller insertModelDelegateInstance = new SQLiteInsertModelDequeueAsyncCaller(SQLiteInsertModelDequeue);
				// Finished block models flow from RecursiveInsertVectors into
				// SQLiteInsertModelDequeue, which runs alongside it.
				ConcurrentQueue<SQLiteInsertModelEntry> insertModelQueue = new ConcurrentQueue<SQLiteInsertModelEntry>(32);
				asyncResult = insertModelDelegateInstance.BeginInvoke(connection, bottomLevel, insertModelQueue, null, null);

				// Starts from the last list index, the model with the smallest level number, and
				// works down to index 0. Each block is cut into 8 groups along its longer side.
				RecursiveInsertVectors(physicalLevelModels, physicalLevelModels.Count - 1, null, 8, connection, options.LayerOptions, null, insertModelQueue);

				// 队列输入结束，等待全部写入完成
				insertModelQueue.EnqueueEnd();
				// Once the model stage has ended, the compression and writing stages have also
				// finished, so all tiles have been written before the models are disposed.
				if (asyncResult != null) asyncResult.AsyncWaitHandle.WaitOne();


				foreach (MobileModel model in physicalLevelModels)
				{
					model.Dispose();
				}


				// 递归转换属性
				if (pendingAbort) throw new MobileConverterAbortException();

				// Each layer gets its own conversion stage. Before the next one starts, the
				// previous stage is awaited, so only one attribute chain uses the connection at a
				// time.
				foreach (MobileConvertLayerOption layer in options.LayerOptions)
				{
					if (!layer.NeedAtt) continue;


					if (asyncResult != null) asyncResult.AsyncWaitHandle.WaitOne();
					WriteStatus(string.Format("正在转换属性..."));


					// 获取属性主查询器
					MobileDataSource dataSource = null;

					try
					{
						// Opens a query over all of the layer's attributes, not limited to a
						// spatial extent.
						dataSource = new MobileDataSource(layer.MapLayer.XClsHandle, null, null, false, true, null);
					}
					catch (Exception e)
					{
						WriteWarning(string.Format("属性查询异常: 图层 {0}", layer.MapLayer.Name), e.Message);
						continue;
					}

					// 创建属性指针结构
					IntPtr attributeStruct = dataSource.AllocateStruct();
					// A zero struct means the layer is skipped, and its data source is closed.
					if (attributeStruct == IntPtr.Zero)
					{
						WriteWarning(string.Format("取属性结构失败: 图层 {0} ", layer.MapLayer.Name), null);
						dataSource.Dispose();
						continue;
					}


					SQLiteConvertAttributesDequeueAsyncCaller convertAttributesDelegateInstance = new SQLiteConvertAttributesDequeueAsyncCaller(SQLiteConvertAttributesDequeue);
					ConcurrentQueue<SQLiteConvertAttributesEntry> convertAttributesQueue = new ConcurrentQueue<SQLiteConvertAttributesEntry>(32);
					// From this point the stage owns attributeStruct.
					asyncResult = convertAttributesDelegateInstance.BeginInvoke(connection, layer, vectorLocation, attributeStruct, convertAttributesQueue, null, null);


					// 取属性循环
					IEnumerator<MobileDataSourceItem> dataSourceItems = dataSource.GetEnumerator2();
					while (true)
					{
						if (pendingAbort) break;

						watchReadAttributes.Start();

						if (!dataSourceItems.MoveNext())
						{
							watchReadAttributes.Stop();
							break;
						}

						MobileDataSourceItem dataSourceItem = dataSource.Current;

						// The Failed sentinel and items with an FID below 1 are logged and skipped
						// without being queued.
						if (dataSourceItem == MobileDataSourceItem.Failed)
						{
							watchReadAttributes.Stop();
							WriteWarning("取属性失败: FID " + MobileDataSourceItem.Failed.FID, " (已跳过)");
							continue;
						}

						if (dataSourceItem.FID < 1)
						{
							watchReadAttributes.Stop();
							WriteWarning("取属性失败: 异常的 FID 值 " + dataSourceItem.FID, " (已跳过)");
							continue;
						}

						watchReadAttributes.Stop();

						// A refused enqueue means the conversion stage has broken, and the
						// resulting exception ends the run as a failure.
						if (!convertAttributesQueue.Enqueue(new SQLiteConvertAttributesEntry(dataSourceItem)))
							throw new MobileConverterFailException();
					}

					// The stage may still be converting at this point. It is awaited when the next
					// layer starts, or after this loop.
					convertAttributesQueue.EnqueueEnd();

					dataSource.Dispose();

					if (pendingAbort) break;
				}


				// 等待属性写入队列全部写入
				if (asyncResult != null) asyncResult.AsyncWaitHandle.WaitOne();
				// Freed only after the last attribute stage has read all of its geometry offsets.
				vectorLocation.Dispose();
				if (pendingAbort) throw new MobileConverterAbortException();

				// 写入符号缓冲
				SQLiteUpdateSymbolBuffer(connection, 1, symbolize.GetPointSymbolBuffer());
				// Symbol buffers are written last, after every tile has been symbolized.
				SQLiteUpdateSymbolBuffer(connection, 2, symbolize.GetLineSymbolBuffer());
				SQLiteUpdateSymbolBuffer(connection, 3, symbolize.GetPolygonSymbolBuffer());
				symbolize.Dispose();

				watchWholeWork.Stop();



				WriteLog(string.Format("准备数据耗时: {0}", watchPrepare.Elapsed));
				WriteLog(string.Format("矢量查询耗时: {0}", watchQueryVector.Elapsed));
				WriteLog(string.Format("矢量读取耗时: {0}", watchReadVector.Elapsed));
				WriteLog(string.Format("矢量插入耗时: {0}", watchInsertVector.Elapsed));
				WriteLog(string.Format("矢量整理耗时: {0}", watchArrangeVector.Elapsed));
				WriteLog(string.Format("矢量封包耗时: {0}", watchPackageVector.Elapsed));
				WriteLog(string.Format("矢量压缩耗时: {0}", watchCompressVector.Elapsed));
				WriteLog(string.Format("矢量写入耗时: {0}", watchWriteVector.Elapsed));
				WriteLog(string.Format("属性读取耗时: {0}", watchReadAttributes.Elapsed));
				WriteLog(string.Format("属性转换耗时: {0}", watchConvertAttributes.Elapsed));
				WriteLog(string.Format("属性写入耗时: {0}", watchWriteAttributes.Elapsed));
				WriteLog(string.Format("总耗时: {0}", watchWholeWork.Elapsed));

				WriteStatus("裁剪完成");
				// Reached only when tiling, attributes and symbols have all completed.
				lastSucceed = true;
				RaiseDone(true);

			}
			catch (MobileConverterAbortException)
			{
				// Waits for any stage still running before reporting, and then resets the flag so
				// that Abort returns.
				if (asyncResult != null) asyncResult.AsyncWaitHandle.WaitOne();
				WriteStatus("裁剪已被您取消");
				WriteLog("裁剪被用户取消");
				RaiseDone(false);
				pendingAbort = false;
			}
			catch (MobileConverterFailException)
			{
				// The failure was already logged by the stage that broke, so this handler only
				// ends the run.
				if (asyncResult != null) asyncResult.AsyncWaitHandle.WaitOne();
				RaiseDone(false);
				pendingAbort = false;
			}
			catch (Exception e)
			{
				WriteError("裁剪过程中断: " + e.Message, e.StackTrace);
				RaiseDone(false);
			}
			finally
			{
				watchWholeWork.Stop();

				if (connection != null)
				{
					// Runs on every path after the connection was opened, so the database file is
					// closed when the thread ends.
					connection.Close();
					connection.Dispose();
					connection = null;
				}
			}
		}

		/// <summary>
		/// Walks the grid from the coarsest physical level down to index 0, cutting each range into
		/// blocks. Each block gets a partial model, and the chain of partials from coarser levels
		/// is passed down as the palette. At index 0, each layer is queried over the block and its
		/// items are appended to the related palette models. Every block model is enqueued only
		/// after everything beneath it is done, so coarse models are complete when they reach the
		/// model stage.
		/// </summary>
		private void RecursiveInsertVectors(List<MobileModel> levelModels, int currentLevel, GridRange partialGridRange, int blockCount, SQLiteConnection connection, List<MobileConvertLayerOption> layerOptions, List<MobileModel> partialModels, ConcurrentQueue<SQLiteInsertModelEntry> insertModelQueue)
		{
			if (levelModels.Count < 1)
				throw new Exception("级数异常");

			// A negative index restarts from the coarsest model.
			if (currentLevel < 0)
				currentLevel = levelModels.Count - 1;

			// 第一次调用
			if (partialGridRange == null)
				partialGridRange = levelModels[currentLevel].CurrentRange;

			// 第一次调用
			if (partialModels == null)
				partialModels = new List<MobileModel>();

			// Group sizes depend on the whole level's range, not on the partial range being
			// walked.
			GridRange gridRange = levelModels[currentLevel].CurrentRange;
			// For example, with blockCount 8 a 64 by 40 range gives 8-tile groups and a single
			// sub-split, while a 2 by 2 range gives 1-tile groups and a 4 by 4 sub-split.
			int gridGroupStep = Math.Max(gridRange.Width, gridRange.Height) / blockCount;
			int pixelGroupStep = blockCount / Math.Max(gridRange.Width, gridRange.Height);

			short gridGroupW = (short)Math.Max(gridGroupStep, 1);
			short gridGroupH = (short)Math.Max(pixelGroupStep, 1);

			for (short col = partialGridRange.MinCol; col <= partialGridRange.MaxCol; col += gridGroupW)
			{
				// Rows also step by gridGroupW, so every block is square, with gridGroupW tiles on
				// each side.
				for (short row = partialGridRange.MinRow; row <= partialGridRange.MaxRow; row += gridGroupW)
				{
					GridRange drawGridRange = new GridRange(row, col, (short)(row + gridGroupW - 1), (short)(col + gridGroupW - 1));

					// 找到当前瓦片盛放区域的瓦片块
					MobileModel levelModel = levelModels[currentLevel].AllocPartial(drawGridRange);
					// The new block's model goes first. The coarser partials follow, so every item
					// is appended at once to the block model and to each ancestor block that
					// contains it.
					List<MobileModel> localPaletteList = new List<MobileModel>(partialModels);
					localPaletteList.Insert(0, levelModel);

					// 不要打断点, 会影响计算时间
					if (currentLevel > 0)
					{
						// One tile here covers 16 by 16 tiles at the next index. gridPixel is the
						// width of each sub-split, for example 16 / 4 = 4.
						int gridPixel = 16 / gridGroupH;

						for (int bodyX = 0; bodyX < gridGroupH; bodyX++)
						{
							for (int bodyY = 0; bodyY < gridGroupH; bodyY++)
							{
								// For example, with gridGroupW 1 and gridGroupH 4, row 2, column
								// 3, bodyX 1 and bodyY 2 give rows 40 to 43 and columns 52 to 55
								// at the next level.
								short startRow = (short)((row * 16) + gridPixel * bodyY);
								short startCol = (short)((col * 16) + gridPixel * bodyX);

								GridRange newGridRange = new GridRange(startRow, startCol, (short)(startRow + (gridGroupW - 1) * 16 + gridPixel - 1), (short)(startCol + (gridGroupW - 1) * 16 + gridPixel - 1));
								RecursiveInsertVectors(levelModels, currentLevel - 1, newGridRange, blockCount, connection, layerOptions, localPaletteList, insertModelQueue);

								if (pendingAbort)
									return;
							}
						}
					}
					else
					{
						// 不要打断点, 会影响计算时间

						int PowBase = 1;
						// Reaching index 0 means the palette now holds a block model for every
						// physical level, so the data can be read once and shared.
						SQLiteInsertVectorToModelsDequeueAsyncCaller delegateInstance = new SQLiteInsertVectorToModelsDequeueAsyncCaller(SQLiteInsertVectorToModelsDequeue);

						foreach (MobileConvertLayerOption layerOption in layerOptions)
						{
							List<MobileModel> relatedModels;

							// A null relatedLevels marks a layer that the setup loop skipped, and
							// such a layer falls back to the whole palette.
							if (layerOption.relatedLevels != null)
							{
								relatedModels = new List<MobileModel>();

								foreach (MobileModel model in localPaletteList)
								{
									if (layerOption.relatedLevels.IndexOf(model.Level) < 0) continue;
									relatedModels.Add(model);
								}

								// Layers that are not shown at any level in this palette are not
								// queried.
								if (relatedModels.Count < 1) continue;
							}
							else
							{
								relatedModels = localPaletteList;
							}

							MobileDataSource dataSource = null;

							try
							{
								watchQueryVector.Start();
								// The query area is the block's rectangle, grown by a margin of
								// 1.001 in both directions.
								Envelope levelDataBound = levelModel.GridToRect(drawGridRange);
								levelDataBound.Expand(PowBase + 0.001, PowBase + 0.001, true);

								// When dynamic label fields are set, the query also asks for them
								// so that AppendItemToModels can build label text.
								if (layerOption.labelFields != null && layerOption.labelFields.Length > 0)
								{
									dataSource = new MobileDataSource(layerOption.MapLayer.XClsHandle, levelDataBound, null, true, true, layerOption.labelFields);
								}
								else
								{
									dataSource = new MobileDataSource(layerOption.MapLayer.XClsHandle, levelDataBound, null, true, false, null);
								}
								
								watchQueryVector.Stop();
							}
							catch (Exception e)
							{
								watchQueryVector.Stop();
								WriteWarning(string.Format("空间查询异常: 图层 {0}", layerOption.MapLayer.Name), e.Message);
								continue;
							}

							// Each layer gets its own queue and consumer, started only once its data
							// source exists, so a failed query leaves no consumer waiting.
							ConcurrentQueue<SQLiteInsertVectorEntry> insertVectorQueue = new ConcurrentQueue<SQLiteInsertVectorEntry>(32);
							IAsyncResult asyncResult = delegateInstance.BeginInvoke(connection, relatedModels, layerOption, insertVectorQueue, null, null);

							IEnumerator<MobileDataSourceItem> dataSourceItems = dataSource.GetEnumerator2();
							while (true)
							{
								if (pendingAbort) break;

								watchReadVector.Start();

								if (!dataSourceItems.MoveNext())
								{
									watchReadVector.Stop();
									break;
								}

								MobileDataSourceItem dataSourceItem = dataSource.Current;
								// Counted before the failure checks, so skipped items still
								// advance Progress.
								currentVectorCount++;

								watchReadVector.Stop();

								if (dataSourceItem == MobileDataSourceItem.Failed)
								{
									WriteWarning("取矢量失败: FID " + MobileDataSourceItem.Failed.FID, " (已跳过)");
									continue;
								}

								if (dataSourceItem.FID < 1)
								{
									WriteWarning("取矢量失败: 异常的 FID 值 " + dataSourceItem.FID, " (已跳过)");
									continue;
								}

								insertVectorQueue.Enqueue(new SQLiteInsertVectorEntry(layerOption.LayerId, dataSourceItem));
							}

							insertVectorQueue.EnqueueEnd();
							// Waits for the consumer to append every item before the data source
							// is disposed.
							asyncResult.AsyncWaitHandle.WaitOne();

							dataSource.Dispose();
						}
					}

					if (pendingAbort)
						return;

					// Ownership of the block model passes to the model stage, which disposes it.
					// On abort the method returns before this line.
					insertModelQueue.Enqueue(new SQLiteInsertModelEntry(levelModel));
				}
			}
		}

		/// <summary>
		/// Appends one item to one model. Annotations are added as annotations. Other items get a
		/// label built from the layer's label items, or null when no label item has text.
		/// </summary>
		private void AppendItemToModel(short layerId, MobileDataSourceItem item, MobileModel model, MobileConvertLayerOption layerOption)
		{
			if (item.IsAnnotation)
			{
				model.AppendAnnotation(item.Geometry, layerId, item.FID, item.Symbol, layerOption.SymbolScale);
				return;
			}

			// Each non-empty field text is wrapped in its prefix and postfix, and the results are
			// joined with " / ". For example, prefix "No." with "12" and a plain "Main St" give
			// "No.12 / Main St".
			if (layerOption.labelItems != null && layerOption.labelItems.Length > 0)
			{
				List<string> itemTexts = new List<string>();

				foreach (DynamicLabelItem dli in layerOption.labelItems)
				{
					string st = item.GetFieldText(dli.FieldName);

					if (string.IsNullOrEmpty(st))
						continue;
					else
						itemTexts.Add(dli.Prefix + st + dli.Postfix);
				}

				if (itemTexts.Count < 1)
				{
					model.AppendVector(item.Type, item.Geometry, layerId, item.FID, item.Symbol, layerOption.SymbolScale, null);
				}
				else
				{
					string totalText = string.Join(" / ", itemTexts.ToArray());
					model.AppendVector(item.Type, item.Geometry, layerId, item.FID, item.Symbol, layerOption.SymbolScale, totalText);
				}
			}
			else
			{
				model.AppendVector(item.Type, item.Geometry, layerId, item.FID, item.Symbol, layerOption.SymbolScale, null);
			}
		}

		/// <summary>
		/// Does the same as AppendItemToModel for every model in the list. The label text is built
		/// once and shared by all of them.
		/// </summary>
		private void AppendItemToModels(short layerId, MobileDataSourceItem item, List<MobileModel> models, MobileConvertLayerOption layerOption)
		{
			if (item.IsAnnotation)
			{
				foreach (MobileModel model in models)
				{
					model.AppendAnnotation(item.Geometry, layerId, item.FID, item.Symbol, layerOption.SymbolScale);
				}

				return;
			}

			if (layerOption.labelItems != null && layerOption.labelItems.Length > 0)
			{
				List<string> itemTexts = new List<string>();

				foreach (DynamicLabelItem dli in layerOption.labelItems)
				{
					string st = item.GetFieldText(dli.FieldName);

					if (string.IsNullOrEmpty(st))
						continue;
					else
						itemTexts.Add(dli.Prefix + st + dli.Postfix);
				}

				if (itemTexts.Count < 1)
				{
					foreach (MobileModel model in models)
					{
						model.AppendVector(item.Type, item.Geometry, layerId, item.FID, item.Symbol, layerOption.SymbolScale, null);
					}
				}
				else
				{
					string totalText = string.Join(" / ", itemTexts.ToArray());

					foreach (MobileModel model in models)
					{
						model.AppendVector(item.Type, item.Geometry, layerId, item.FID, item.Symbol, layerOption.SymbolScale, totalText);
					}
				}

				return;
			}

			foreach (MobileModel model in models)
			{
				model.AppendVector(item.Type, item.Geometry, layerId, item.FID, item.Symbol, layerOption.SymbolScale, null);
			}
		}
	}
}
