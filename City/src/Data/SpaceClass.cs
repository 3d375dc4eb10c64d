/*
 * Wraps one native data-class object, held in _clsptr, and exposes its metadata, its opening and
 * closing, its field schema, its spatial indexes, and reading and writing of its features, all
 * through NativeMethods calls. Most members forward to a single native function and turn a nonzero
 * int into true. Features are written either one at a time through AddFeature, which routes on
 * geometry type to the Add methods, or in bulk through AddRange. In the bulk path the calling
 * thread fills a native blocked queue from an IDataReader while a BackgroundWorker running
 * OnAsyncWrite drains that queue into the class, and EndAsyncWrite ends that pairing before the
 * count is returned. The parameterless constructor creates the native object, and every other
 * constructor chains to it; Dispose or the finalizer frees that object only while _needFree is
 * set.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace City.Data
{
    /// <summary>
    /// 空间类.
    /// </summary>
		public partial class SpaceClass : IHandleWrapper, IComparable, IFeatureClass, IGeometryFeatureClass, IAnnotationFeatureClass, IDisposable
		{
				/// <summary>
				/// Signature for LogHandler, which is optional and receives a single summary
				/// message.
				/// </summary>
				public delegate void EventLog(String message);
				/// <summary>
				/// AddRangeAsync calls this once, after EndAsyncWrite, with the number of features
				/// it queued; it is not called when reading throws.
				/// </summary>
				public EventLog LogHandler;

				/// <summary>
				/// Signature for WarningHandler, which receives one message for each input row that
				/// AddRangeAsync skips.
				/// </summary>
				public delegate void EventWarning(String message);
				/// <summary>
				/// Called with a message naming the 1-based row number; skipped rows still advance
				/// that row number.
				/// </summary>
				public EventWarning WarningHandler;

				/// <summary>
				/// The U1 attribute gives the returned bool a one-byte form whenever the delegate
				/// is marshalled.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public delegate Boolean EventStep(Int32 step);
				/// <summary>
				/// AddRangeAsync calls this after each queued feature with the running count, and
				/// stops reading rows at the first false it returns.
				/// </summary>
				public EventStep StepHandler;

				/// <summary>
				/// Set only while an AddRangeAsync run is in progress, and shared between the
				/// reading thread and OnAsyncWrite, which reads this field on every dequeue;
				/// EndAsyncWrite sets it back to null.
				/// </summary>
				protected unsafe CBlockedQueue* _queueBuffer;
				/// <summary>
				/// Has the same lifetime as _queueBuffer; it exists only during a bulk add, or
				/// until DisposeManaged disposes one that is still attached.
				/// </summary>
				protected BackgroundWorker _batchWriteWorker;

				/// <summary>
				/// The native object that nearly every member passes straight to NativeMethods; it
				/// becomes null after DisposeNative, and only IsOpened checks for that.
				/// </summary>
				internal unsafe CGarnebexDataCls* _clsptr;

				/// <summary>
				/// Runs only from Dispose(true): it releases a worker left by a bulk add, then
				/// frees the native object.
				/// </summary>
				private void DisposeManaged()
				{
						// A worker still present here means the object is being disposed while a
						// bulk write is attached.
						if (_batchWriteWorker != null)
						{
								((IDisposable)(_batchWriteWorker)).Dispose();
								_batchWriteWorker = null;
						}
						// The native object is freed last, after the worker, which writes through
						// _clsptr, has been disposed.
						DisposeNative();
				}

				/// <summary>
				/// Attaches the native object to an existing object space; a zero result from dbs
				/// throws NotSupportedException, so the constructor that takes an IntPtr fails
				/// outright instead of returning an unattached class.
				/// </summary>
				public virtual unsafe void AttachHandle(IntPtr pCObjectSpace)
				{
						if (NativeMethods.dbs(this._clsptr, (CObjectSpace*)pCObjectSpace.ToPointer()) == 0)
								throw new NotSupportedException();
				}
				/// <summary>
				/// Returns whatever pointer dbr gives back, wrapped as an IntPtr; compare Handle,
				/// which returns _clsptr itself.
				/// </summary>
				public virtual unsafe IntPtr DetachHandle()
				{
						return new IntPtr(NativeMethods.dbr(this._clsptr));
				}

				/// <summary>
				/// The raw native pointer; it is zero after disposal.
				/// </summary>
				public virtual unsafe IntPtr Handle
				{
						get
						{
								return new IntPtr(_clsptr);
						}
				}

				/// <summary>
				/// Wraps the pointer that cup returns for this native object.
				/// </summary>
				public virtual unsafe IntPtr ObjectClsHandle
				{
						get
						{
								return new IntPtr(NativeMethods.cup(_clsptr));
						}
				}

				/// <summary>
				/// Casts dap's integer to SpaceType without checking the range, so an unlisted
				/// value falls to the default branch of TypeName.
				/// </summary>
				public virtual unsafe SpaceType Type
				{
						get
						{
								return (SpaceType)(NativeMethods.dap(this._clsptr));
						}
				}



				/// <summary>
				/// Reads through CGarnebexDataCls_GetDsId, but writes through dbk.
				/// </summary>
				public virtual unsafe int DsId
				{
						get
						{
								return NativeMethods.CGarnebexDataCls_GetDsId(this._clsptr);
						}
						set
						{
								NativeMethods.dbk(this._clsptr, value);
						}
				}


				/// <summary>
				/// True only when this instance created the native object; DisposeNative deletes
				/// the object only when this is set, then clears it, so a second call deletes
				/// nothing.
				/// </summary>
				internal bool _needFree;

				/// <summary>
				/// Every constructor runs this first, so _clsptr always points at a freshly created
				/// native object before any Open or Attach call.
				/// </summary>
				public unsafe SpaceClass()
				{
						_clsptr = NativeMethods.CGarnebexDataCls_New();
						_needFree = true;
						// Leaves the queue and the worker null; they are created only by
						// AddRangeAsync.
						InitAsyncWrite();
				}

				/// <summary>
				/// A class attached to the given object space.
				/// </summary>
				public SpaceClass(IntPtr pCObjectSpace) : this()
				{
						// A zero result from the attach throws, so construction fails.
						AttachHandle(pCObjectSpace);
				}

				public SpaceClass(string url) : this()
				{
						// The result of Open is dropped here; a failed open shows up as IsOpened
						// returning false.
						Open(url);
				}

				public SpaceClass(GDataBase gdb, SpaceType clstype, string name) : this()
				{
						// As with the url constructor, a failed open is visible only through
						// IsOpened.
						Open(gdb, clstype, name);
				}

				public SpaceClass(GDataBase gdb, int clsID) : this()
				{
						// The result of Open is dropped here as well.
						Open(gdb, clsID);
				}

				/// <summary>
				/// The finalizer passes false, so only native memory is freed; the managed worker
				/// is not touched on the finalizer thread.
				/// </summary>
				~SpaceClass()
				{
						// The native object is deleted only if _needFree is still set at this
						// point.
						Dispose(false);
				}

				/// <summary>
				/// Deletes the native object at most once: both fields are reset, so later calls
				/// see _needFree false and _clsptr null.
				/// </summary>
				private unsafe void DisposeNative()
				{
						if (_needFree && _clsptr != null)
								NativeMethods.CGarnebexDataCls_Delete(_clsptr);
						_clsptr = null;
						_needFree = false;
				}

				/// <summary>
				/// Read and written directly on the native object; nothing is cached on the managed
				/// side.
				/// </summary>
				public virtual unsafe string Name
				{
						get { return NativeMethods.CGarnebexDataCls_GetName(_clsptr); }
						set { NativeMethods.CGarnebexDataCls_SetName(_clsptr, value); }
				}

				public virtual unsafe string Alias
				{
						get { return NativeMethods.CGarnebexDataCls_GetAlias(_clsptr); }
						set { NativeMethods.CGarnebexDataCls_SetAlias(_clsptr, value); }
				}

				/// <summary>
				/// Read-only; equality, hashing and ordering all depend on this value.
				/// </summary>
				public virtual unsafe string Url
				{
						get { return NativeMethods.CGarnebexDataCls_GetUrl(_clsptr); }
				}

				public virtual unsafe int Id
				{
						get { return NativeMethods.CGarnebexDataCls_GetId(_clsptr); }
				}

				public virtual unsafe string DsName
				{
						get { return NativeMethods.CGarnebexDataCls_GetDsName(_clsptr); }
				}

				/// <summary>
				/// Null when the class lies in no geodatabase.
				/// </summary>
				public virtual unsafe GDataBase GDataBase
				{
						get
						{
								CGDataBase* gdb = NativeMethods.CGarnebexDataCls_GetGDataBase(_clsptr);
								// A null native pointer maps to null, which CreateSpaceIndex and
								// HasSpaceIndex treat as failure.
								return gdb == null ? null : new GDataBase(new IntPtr(gdb));
						}
				}

				/// <summary>
				/// True when the native getter returns any nonzero value.
				/// </summary>
				public virtual unsafe Boolean Occupied
				{
						[return: MarshalAs(UnmanagedType.U1)]
						get { return NativeMethods.CGarnebexDataCls_GetOccupied(_clsptr) != 0; }
				}

				public virtual unsafe int ObjectCount
				{
						get { return NativeMethods.CGarnebexDataCls_GetObjectCount(_clsptr); }
				}

				/// <summary>
				/// Uses the same native time getter as ModifyTime, with selector 0 here and 1
				/// there.
				/// </summary>
				public virtual unsafe string CreateTime
				{
						get { return NativeMethods.CGarnebexDataCls_GetTime(_clsptr, 0); }
				}

				public virtual unsafe string ModifyTime
				{
						get { return NativeMethods.CGarnebexDataCls_GetTime(_clsptr, 1); }
				}

				public virtual unsafe int NetId
				{
						get { return NativeMethods.CGarnebexDataCls_GetNetId(_clsptr); }
				}

				public virtual unsafe int Permission
				{
						get { return NativeMethods.CGarnebexDataCls_GetPermission(_clsptr); }
				}

				/// <summary>
				/// ModelName reads and writes this same native value.
				/// </summary>
				public virtual unsafe string SymbolLibGuid
				{
						get { return NativeMethods.CGarnebexDataCls_GetSymbolLibGuid(_clsptr); }
						set { NativeMethods.CGarnebexDataCls_SetSymbolLibGuid(_clsptr, value); }
				}

				/// <summary>
				/// The X scale uses index 0 and ScaleY uses index 1 of the same native scale pair.
				/// </summary>
				public virtual unsafe double ScaleX
				{
						get { return NativeMethods.CGarnebexDataCls_GetScale(_clsptr, 0); }
						set { NativeMethods.CGarnebexDataCls_SetScale(_clsptr, 0, value); }
				}

				public virtual unsafe double ScaleY
				{
						get { return NativeMethods.CGarnebexDataCls_GetScale(_clsptr, 1); }
						set { NativeMethods.CGarnebexDataCls_SetScale(_clsptr, 1, value); }
				}

				/// <summary>
				/// Opens by url and returns true when the native call returns nonzero.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual unsafe Boolean Open(string url)
				{
						return NativeMethods.CGarnebexDataCls_OpenUrl(_clsptr, url) != 0;
				}

				/// <summary>
				/// Passes gdb._pCGDataBase directly, so a null gdb throws NullReferenceException
				/// before any native call; clstype is passed as its int value.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual unsafe Boolean Open(GDataBase gdb, SpaceType clstype, string name)
				{
						return NativeMethods.CGarnebexDataCls_OpenName(_clsptr, gdb._pCGDataBase, (int)clstype, name) != 0;
				}

	  /// <summary>
	  /// Each call returns a new Envelope, and dbj fills it in through its _rc.
	  /// </summary>
	  public virtual unsafe Envelope Envelope
				{
						get
						{
								Envelope result = null;
								result = new Envelope();
								NativeMethods.dbj(_clsptr, result._rc);
								return result;
						}
				}


				/// <summary>
				/// Checks _clsptr first, so this stays valid after disposal and reports false
				/// there.
				/// </summary>
				public virtual unsafe Boolean IsOpened
				{
						[return: MarshalAs(UnmanagedType.U1)]
						get
						{
								Boolean result;
								if (this._clsptr == null)
								{
										result = false;
								}
								else
								{
										// After that check, the answer is whether dbi returns
										// nonzero.
										if (NativeMethods.dbi(_clsptr) != 0)
										{
												result = true;
										}
										else
										{
												result = false;
										}
								}
								return result;
						}
				}

				/// <summary>
				/// Uses the object-space overload of dao; unlike AttachHandle, a zero result here
				/// returns false instead of throwing.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public unsafe Boolean Open(IntPtr pCObjectSpace)
				{
						Boolean result;
						if (NativeMethods.dao(_clsptr, (CObjectSpace*)pCObjectSpace.ToPointer()) == 0)
						{
								result = false;
						}
						else
						{
								result = true;
						}
						return result;
				}


				/// <summary>
				/// Takes a raw database pointer; the GDataBase overload below makes the same dao
				/// call through gdb.Handle.
				/// </summary>
				[Obsolete("use Open(City.Data.GDataBase gdb, long clsID)")]
				[return: MarshalAs(UnmanagedType.U1)]
				public unsafe Boolean Open(IntPtr pCGDataBase, int clsID)
				{
						Boolean result;
						if (NativeMethods.dao(_clsptr, (CGDataBase*)pCGDataBase.ToPointer(), clsID, 1) == 0)
						{
								result = false;
						}
						else
						{
								result = true;
						}
						return result;
				}

				/// <summary>
				/// Passes the class id and the constant 1 to dao; a null gdb throws when Handle is
				/// read.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual unsafe Boolean Open(GDataBase gdb, int clsID)
				{
						Boolean result;
						if (NativeMethods.dao(_clsptr, (CGDataBase*)gdb.Handle.ToPointer(), clsID, 1) == 0)
						{
								result = false;
						}
						else
						{
								result = true;
						}
						return result;
				}

				/// <summary>
				/// Close and Delete share dbq and differ only in the flag: 0 here, 1 in Delete.
				/// </summary>
				public virtual unsafe void Close()
				{
						NativeMethods.dbq(_clsptr, 0);
				}

				/// <summary>
				/// Uses the same dbq call as Close, with flag 1.
				/// </summary>
				public virtual unsafe void Delete()
				{
						NativeMethods.dbq(_clsptr, 1);
				}

				/// <summary>
				/// Returns true when day returns nonzero.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual unsafe Boolean Clear()
				{
						Boolean result;
						if (NativeMethods.day(_clsptr) != 0)
						{
								result = true;
						}
						else
						{
								result = false;
						}
						return result;
				}


				/// <summary>
				/// The cursor gets this class and the filter; how the query runs is decided by
				/// FeatureCursor.
				/// </summary>
				public virtual FeatureCursor Search(IQueryFilter filter)
				{
						return new FeatureCursor(this, filter);
				}

				/// <summary>
				/// Builds a SelectionSet over this class with the given filter.
				/// </summary>
				public virtual SelectionSet Select(IQueryFilter filter)
				{
						return new SelectionSet(this, filter);
				}

				/// <summary>
				/// Each call builds a new collection that the caller owns, filled natively through
				/// its _stru; CacheItems runs only after the native fill has finished.
				/// </summary>
				public virtual unsafe FieldCollection GetFields()
				{
						FieldCollection result = null;
						result = new FieldCollection();
						NativeMethods.cyo(_clsptr, result._stru);
						result.CacheItems();
						return result;
				}

				/// <summary>
				/// Here success means a strictly positive result from dbp, not merely a nonzero one
				/// as in the other calls.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual unsafe Boolean UpdateFields(FieldCollection fieldHeads)
				{
						Boolean result;
						CATT_STRU* stru = (CATT_STRU*)fieldHeads.Handle.ToPointer();
						if (NativeMethods.dbp(_clsptr, stru) > 0)
						{
								result = true;
						}
						else
						{
								result = false;
						}
						return result;
				}


				/// <summary>
				/// Casts daq's result to ClassGeomType; GeomTypeName, AddRange and AddFeature all
				/// branch on it.
				/// </summary>
				public virtual unsafe ClassGeomType GeomType
				{
						get
						{
								return (ClassGeomType)NativeMethods.daq(_clsptr);
						}
				}


				/// <summary>
				/// 此属性已经不推荐使用, 它等同于 SymbolLibGuid 属性.
				/// </summary>
				[Obsolete("use SymbolLibGuid")]
				public virtual string ModelName
				{
						get
						{
								return SymbolLibGuid;
						}
						set
						{
								SymbolLibGuid = value;
						}
				}


				/// <summary>
				/// A specific index type is passed straight to daw. Default instead picks a type
				/// from the space type, the server type and the object count. It returns false when
				/// the class has no GDataBase or server, and throws for unsupported space or server
				/// types. HasSpaceIndex repeats the same choice, so the two must be changed
				/// together.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual unsafe Boolean CreateSpaceIndex(SpaceIndexType indexType)
				{
						Boolean result;
						ConnectType connectType;
						GDBServer gDBServer;
						GDataBase gdbTemp = null;
						gDBServer = null;
						if (indexType == SpaceIndexType.Default)
						{
								gdbTemp = this.GDataBase;
								if (gdbTemp == null)
								{
										result = false;
										return result;
								}
								gDBServer = gdbTemp.GDBServer;
								if (gDBServer == null)
								{
										result = false;
										return result;
								}
								connectType = gDBServer.Type;
								// dax with -1 gives the object count that is compared with the
								// thresholds below; it is fetched even for annotation classes,
								// which do not use it.
								int count = NativeMethods.dax(_clsptr, -1);
								if (this.Type == SpaceType.SFeatureCls)
								{
										// Access always gets RTree, whatever the count.
										if (connectType == ConnectType.Access)
										{
												if (NativeMethods.daw(_clsptr, (Int16)SpaceIndexType.RTree) != 0)
												{
														result = true;
														return result;
												}
												else
												{
														result = false;
														return result;
												}
										}
										else if (connectType == ConnectType.SQLServer)
										{
												// On SQL Server the cutoff is 20,000,000 objects:
												// 25,000,000 objects give Frame, and 5,000,000 give
												// UnionRect.
												if (count > 20000000)
												{
														if (NativeMethods.daw(_clsptr, (Int16)SpaceIndexType.Frame) != 0)
														{
																result = true;
																return result;
														}
														else
														{
																result = false;
																return result;
														}
												}
												else
												{
														if (NativeMethods.daw(_clsptr, (Int16)SpaceIndexType.UnionRect) != 0)
														{
																result = true;
																return result;
														}
														else
														{
																result = false;
																return result;
														}
												}
										}
										else if (connectType == ConnectType.Oracle)
										{
												// Oracle's cutoff is ten times lower: 5,000,000
												// objects already give Frame here, while the same
												// class on SQL Server would get UnionRect.
												if (count > 2000000)
												{
														if (NativeMethods.daw(_clsptr, (Int16)SpaceIndexType.Frame) != 0)
														{
																result = true;
																return result;
														}
														else
														{
																result = false;
																return result;
														}
												}
												else
												{
														if (NativeMethods.daw(_clsptr, (Int16)SpaceIndexType.UnionRect) != 0)
														{
																result = true;
																return result;
														}
														else
														{
																result = false;
																return result;
														}
												}
										}
										else
										{
												// Simple feature classes on any server other than
												// Access, SQL Server or Oracle throw instead of
												// returning false.
												throw new Exception("this space type can not create default index");
										}
								}
								else if (this.Type == SpaceType.AnnotationCls)
								{
										// Annotation classes ignore the count: RTree on Access,
										// and UnionRect on every other server, including ones that
										// throw above for feature classes.
										if (connectType == ConnectType.Access)
										{
												if (NativeMethods.daw(_clsptr, (Int16)SpaceIndexType.RTree) != 0)
												{
														result = true;
														return result;
												}
												else
												{
														result = false;
														return result;
												}
										}
										else
										{
												if (NativeMethods.daw(_clsptr, (Int16)SpaceIndexType.UnionRect) != 0)
												{
														result = true;
														return result;
												}
												else
												{
														result = false;
														return result;
												}
										}
								}
								else
								{
										// Feature classes and object classes cannot take a default
										// index; HasSpaceIndex returns false for them instead of
										// throwing.
										throw new Exception("this space type can not create default index");
								}
						}
						else
						{
								// For any non-default type, the enum value is passed to daw as an
								// Int16.
								if (NativeMethods.daw(_clsptr, (Int16)indexType) != 0)
								{
										result = true;
								}
								else
								{
										result = false;
								}
						}
						return result;
				}

				/// <summary>
				/// Returns true when dav returns nonzero.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual unsafe Boolean UpdateSpaceIndex()
				{
						Boolean result;
						if (NativeMethods.dav(_clsptr) != 0)
						{
								result = true;
						}
						else
						{
								result = false;
						}
						return result;
				}

				/// <summary>
				/// Drops the given type via dau; Default is passed through as its raw value and is
				/// not resolved the way CreateSpaceIndex resolves it.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual unsafe Boolean DropSpaceIndex(SpaceIndexType indexType)
				{
						Boolean result;
						if (NativeMethods.dau(_clsptr, (Int16)indexType) != 0)
						{
								result = true;
						}
						else
						{
								result = false;
						}
						return result;
				}

				/// <summary>
				/// Resolves Default to the same type CreateSpaceIndex would build and asks dat
				/// whether that type exists. Every case that makes CreateSpaceIndex fail or throw
				/// gives false here.
				/// </summary>
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual unsafe Boolean HasSpaceIndex(SpaceIndexType indexType)
				{
						Boolean result;
						ConnectType connectType;
						GDBServer gDBServer;
						GDataBase gdbTemp = null;
						gDBServer = null;
						if (SpaceIndexType.Default == indexType)
						{
								gdbTemp = this.GDataBase;
								if (gdbTemp == null)
								{
										result = false;
								}
								else
								{
										gDBServer = gdbTemp.GDBServer;
										if (gDBServer == null)
										{
												result = false;
										}
										else
										{
												connectType = gDBServer.Type;
												// Uses the same count and the same thresholds as
												// CreateSpaceIndex, so both methods pick the same
												// index type for a given class.
												int count = NativeMethods.dax(_clsptr, -1);
												if (this.Type == SpaceType.SFeatureCls)
												{
														if (connectType == ConnectType.Access)
														{
																if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.RTree) != 0)
																{
																		result = true;
																}
																else
																{
																		result = false;
																}
														}
														else if (connectType == ConnectType.SQLServer)
														{
																if (count > 20000000)
																{
																		if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.Frame) != 0)
																		{
																				result = true;
																		}
																		else
																		{
																				result = false;
																		}
																}
																else
																{
																		if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.UnionRect) != 0)
																		{
																				result = true;
																		}
																		else
																		{
																				result = false;
																		}
																}
														}
														else if (connectType == ConnectType.Oracle)
														{
																if (count > 2000000)
																{
																		if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.Frame) != 0)
																		{
																				result = true;
																		}
																		else
																		{
																				result = false;
																		}
																}
																else
																{
																		if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.UnionRect) != 0)
																		{
																				result = true;
																		}
																		else
																		{
																				result = false;
																		}
																}
														}
														else
														{
																// An unsupported server gives false here, where
																// CreateSpaceIndex would throw.
																result = false;
														}
												}
												else if (this.Type == SpaceType.AnnotationCls)
												{
														if (connectType == ConnectType.Access)
														{
																if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.RTree) != 0)
																{
																		result = true;
																}
																else
																{
																		result = false;
																}
														}
														else
														{
																if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.UnionRect) != 0)
																{
																		result = true;
																}
																else
																{
																		result = false;
																}
														}
												}
												else
												{
														result = false;
												}
										}
								}
						}
						else
						{
								if (NativeMethods.dat(_clsptr, (Int16)indexType) != 0)
								{
										result = true;
								}
								else
								{
										result = false;
								}
						}
						return result;
				}


				/// <summary>
				/// Probes the index types in a fixed order, RTree, then UnionRect, then Frame, and
				/// reports the first one found, so a class with two index types reports only the
				/// earlier one.
				/// </summary>
				public virtual unsafe SpaceIndexType SpaceIndex
				{
						get
						{
								SpaceIndexType result;
								if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.RTree) != 0)
								{
										result = SpaceIndexType.RTree;
								}
								else if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.UnionRect) != 0)
								{
										result = SpaceIndexType.UnionRect;
								}
								else if (NativeMethods.dat(_clsptr, (Int16)SpaceIndexType.Frame) != 0)
								{
										result = SpaceIndexType.Frame;
								}
								else
								{
										// Null is returned when none of the three probes succeeds.
										result = SpaceIndexType.Null;
								}
								return result;
						}
				}


				/// <summary>
				/// Splits Name at each parenthesised group of digits and keeps the part before the
				/// first group: "roads(2)" gives "roads", and "a(1)b(3)" gives "a". Because \d*
				/// also matches "()", "x()" gives "x".
				/// </summary>
				public String NameWithoutSuffix
				{
						get
						{
								String[] nameSplit = null;
								String result;
								Regex regex = null;
								nameSplit = null;
								// The pattern is compiled again on every read of this property.
								regex = new Regex("\\(\\d*\\)");
								nameSplit = regex.Split(Name);
								if ((nameSplit != null) && (nameSplit.Length > 0))
								{
										result = nameSplit[0];
								}
								else
								{
										result = Name;
								}
								return result;
						}
				}

    /// <summary>
    /// 取得空间要素类型描述.
    /// </summary>
    public String TypeName
    {
        // Maps the four known space types to fixed Chinese labels; any other value gets the
        // unknown-type label.
        get
        {
            String result;
            switch (Type)
            {
                case SpaceType.FeatureCls:
                    result = "要素类";
                    break;
                case SpaceType.ObjectCls:
                    result = "对象类";
                    break;
                case SpaceType.AnnotationCls:
                    result = "注记类";
                    break;
                case SpaceType.SFeatureCls:
                    result = "简单要素类";
                    break;
                default:
                    result = "未知类型";
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// 取得要素空间类型描述.
    /// </summary>
    public String GeomTypeName
    {
        // Only Point, Line and Polygon have labels; every other geometry type gets the
        // unknown-type label.
        get
        {
            String result;
            switch (GeomType)
            {
                case ClassGeomType.Point:
                    result = "点类型";
                    break;
                case ClassGeomType.Line:
                    result = "线类型";
                    break;
                case ClassGeomType.Polygon:
                    result = "面类型";
                    break;
                default:
                    result = "未知类型";
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// 获取一个值指示要素类是否为附加模式.
    /// </summary>
        public unsafe Boolean IsAttachMode
        {
            // True when dbh returns nonzero.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Boolean result;
                if (NativeMethods.dbh(_clsptr) != 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns Name, so the text comes from the native object.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Two nulls are equal. Otherwise the instance Equals of whichever argument is not null
        /// decides, and a null argument there gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean Equals(SpaceClass clsA, SpaceClass clsB)
        {
            Boolean result;
            if ((clsA == null) && (clsB == null))
            {
                result = true;
            }
            else if (clsA != null)
            {
                result = clsA.Equals(clsB);
            }
            else
            {
                result = clsB.Equals(clsA);
            }
            return result;
        }

        /// <summary>
        /// Identity is the Url string, compared ordinally, so two wrappers around the same native
        /// class compare equal.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean Equals(SpaceClass cls)
        {
            Boolean result;
            if (cls == null)
            {
                result = false;
            }
            else
            {
                result = Url.Equals(cls.Url);
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            // The type is compared by full name, so null, subclasses and other types are not equal.
            if (obj == null || obj.GetType().FullName != "City.Data.SpaceClass")
            {
                return false;
            }
            // The full-name check above guarantees this cast succeeds.
            return this.Equals((SpaceClass)obj);
        }

        /// <summary>
        /// Hashes the same Url that Equals compares, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Url.GetHashCode();
        }


        /// <summary>
        /// A null argument returns -1, so this instance sorts before null. Non-null arguments are
        /// ordered by string.CompareTo on Url, which is culture-sensitive, while Equals compares
        /// ordinally.
        /// </summary>
        public virtual int CompareTo(SpaceClass cls)
        {
            int result;
            if (cls == null)
            {
                result = -1;
            }
            else
            {
                result = Url.CompareTo(cls.Url);
            }
            return result;
        }

        public virtual int CompareTo(object obj)
        {
            // A null obj sorts as CompareTo(SpaceClass) does; a subclass is ordered by its Url too.
            if (obj != null && !(obj is SpaceClass))
            {
                // Any non-null value that is not a SpaceClass is rejected before any comparison is
                // made.
                throw new ArgumentException("object is not a City::Data::SpaceClass");
            }
            return this.CompareTo((SpaceClass)obj);
        }

        /// <summary>
        /// Only point and line classes accept bulk rows; every other geometry type throws
        /// NotSupportedException before any row is read.
        /// </summary>
        public int AddRange(IDataReader reader)
        {
            int result;
            switch (GeomType)
            {
                case ClassGeomType.Point:
                    {
                        result = AddPointRange(reader);
                        break;
                    }
                case ClassGeomType.Line:
                    {
                        result = AddLineRange(reader);
                        break;
                    }
                default:
                    throw new NotSupportedException();
            }
            return result;
        }

        /// <summary>
        /// 开始批存储模式.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe Boolean BeginBatchWrite()
        {
            Boolean result;
            if (NativeMethods.daj(_clsptr, 1000) > 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 结束批存储模式.
        /// </summary>
        public unsafe void EndBatchMode()
        {
            // Ends batch mode through dac; it returns nothing, so failure is not reported.
            NativeMethods.dac(_clsptr);
        }



        /// <summary>
        /// The record gets a fresh field collection from GetFields and starts empty.
        /// </summary>
        public Record NewRecord()
        {
            Record result = null;
            result = new Record();
            result.SetFields(this.GetFields());
            return result;
        }

        /// <summary>
        /// Returns the native id from the matching Add method, or a code: -2 when Shape is null, -3
        /// for an unsupported geometry or feature type, and -4 for a polyline, whose paths are each
        /// added as separate features. A symbol of the wrong subclass throws InvalidCastException,
        /// while a null symbol is replaced by a default inside the Add methods.
        /// </summary>
        public virtual long AddFeature(IFeature feature)
        {
            GeometryFeature geometryFeature = null;
            long result;
            AnnotationFeature annotationFeature = null;
            if (feature.Shape == null)
            {
                result = -2L;
                return result;
            }
            // The feature type alone picks the branch, so the concrete feature must be the
            // subclass that this cast expects.
            if (feature.FeatureType == FeatureType.Geometry)
            {
                geometryFeature = (GeometryFeature)feature;
                switch (feature.Shape.GeometryType)
                {
                    case GeometryType.Point:
                        {
                            result = this.AddPoint((Point)geometryFeature.Shape, geometryFeature.Record, (PointSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.Multipoint:
                        {
                            result = this.AddMultipoint((Multipoint)geometryFeature.Shape, geometryFeature.Record, (PointSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.Envelope:
                        {
                            result = this.AddEnvelope((Envelope)geometryFeature.Shape, geometryFeature.Record, (LineSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.VarLine:
                        {
                            result = this.AddVarLine((VarLine)geometryFeature.Shape, geometryFeature.Record, (LineSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.CircularArc:
                        {
                            result = this.AddCircularArc((CircularArc)geometryFeature.Shape, geometryFeature.Record, (LineSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.EllipticArc:
                        {
                            result = this.AddEllipticArc((EllipticArc)geometryFeature.Shape, geometryFeature.Record, (LineSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.Spline:
                        {
                            result = this.AddSpline((Spline)geometryFeature.Shape, geometryFeature.Record, (LineSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.Polyline:
                        {
                            this.AddPolyline((Polyline)geometryFeature.Shape, geometryFeature.Record, (LineSymbol)geometryFeature.Symbol);
                            // AddPolyline returns nothing, so no single id exists: a polyline with
                            // three paths adds three features and still returns -4.
                            result = -4L;
                            return result;
                        }
                    case GeometryType.Polygon:
                        {
                            result = this.AddPolygon((Polygon)geometryFeature.Shape, geometryFeature.Record, (PolygonSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.BezierCurve:
                        {
                            result = this.AddBezierCurve((BezierCurve)geometryFeature.Shape, geometryFeature.Record, (LineSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.Line:
                        {
                            result = this.AddLine((Line)geometryFeature.Shape, geometryFeature.Record, (LineSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    case GeometryType.Path:
                        {
                            result = this.AddPath((Path)geometryFeature.Shape, geometryFeature.Record, (LineSymbol)geometryFeature.Symbol);
                            return result;
                        }
                    default:
                        {
                            result = -3L;
                            return result;
                        }
                }
            }
            else if (feature.FeatureType == FeatureType.Annotation)
            {
                // The annotation's Shape must be a Point; the linked feature id is passed through
                // unchanged.
                annotationFeature = (AnnotationFeature)(feature);
                result = this.AddTextAnnotation((Point)annotationFeature.Shape, annotationFeature.Record, annotationFeature.Annotation, annotationFeature.LinkedFeatureID);
            }
            else
            {
                result = -3L;
            }
            return result;
        }

        /// <summary>
        /// 读取一个要素.
        /// </summary>
        public virtual IFeature GetFeature(long oid)
        {
            IFeature result;
            if (Type == SpaceType.SFeatureCls)
            {
                result = this.GetGeometryFeature(oid);
            }
            else if (Type == SpaceType.AnnotationCls)
            {
                result = this.GetAnnotationFeature(oid);
            }
            else
            {
                throw new Exception("no implement");
            }
            return result;
        }

        /// <summary>
        /// 删除一个要素.
        /// </summary>
        /// <param name="oid">要素标识.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe Boolean DeleteFeature(long oid)
        {
            Boolean result;
            if (NativeMethods.cur(_clsptr, oid, 0) != 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 读取一个要素.
        /// </summary>
        public GeometryFeature GetGeometryFeature(long oid)
        {
            if (Type != SpaceType.SFeatureCls)
            {
                throw new Exception("must be SpaceType.SFeatureCls");
            }
            return new GeometryFeature(this, oid);
        }

        /// <summary>
        /// 读取一个注记.
        /// </summary>
        public AnnotationFeature GetAnnotationFeature(long oid)
        {
            if (Type != SpaceType.AnnotationCls)
            {
                throw new Exception("must be SpaceType.AnnotationCls");
            }
            return new AnnotationFeature(this, oid);
        }

        /// <summary>
        /// 添加一个点.
        /// </summary>
        public unsafe long AddPoint(Point point, Record rcd, PointSymbol symbol)
        {
            if (symbol == null)
            {
                symbol = PointSymbol.Default;
            }
            return NativeMethods.dah(_clsptr, (CGeomBase*)point.Handle.ToPointer(), rcd == null ? null : rcd._rcd, symbol._pntInfo, 0);
        }

        /// <summary>
        /// 添加一个多点, 所有点共用一个记录和符号.
        /// </summary>
        public unsafe long AddMultipoint(Multipoint multipoint, Record rcd, PointSymbol symbol)
        {
            if (symbol == null)
            {
                symbol = PointSymbol.Default;
            }
            return NativeMethods.dah(_clsptr, (CGeomBase*)multipoint.Handle.ToPointer(), rcd == null ? null : rcd._rcd, symbol._pntInfo, 0);
        }

        /// <summary>
        /// 添加一个折线.
        /// </summary>
        public unsafe long AddVarLine(VarLine varline, Record rcd, LineSymbol symbol)
        {
            if (symbol == null)
            {
                symbol = LineSymbol.Default;
            }
            return NativeMethods.daf(_clsptr, (CGeomBase*)varline._varLine, rcd == null ? null : rcd._rcd, symbol._linInfo, 0);
        }

        /// <summary>
        /// 添加一个区.
        /// </summary>
        public unsafe long AddPolygon(Polygon polygon, Record rcd, PolygonSymbol symbol)
        {
            if (symbol == null)
            {
                symbol = PolygonSymbol.Default;
            }
            return NativeMethods.CGarnebexDataCls_AddPolygon(_clsptr, polygon.ToPolygonK9()._polygon, rcd == null ? null : rcd._rcd, symbol._regInfo);
        }

        /// <summary>
        /// Each row gives one point as its first two columns, X and Y; the count of points added.
        /// </summary>
        protected int AddPointRange(IDataReader reader)
        {
            return AddRangeAsync(reader, 1);
        }

        /// <summary>
        /// Each row gives one line as its columns taken in pairs, X then Y of each vertex, up to the
        /// first pair with a null; the count of lines added.
        /// </summary>
        protected int AddLineRange(IDataReader reader)
        {
            return AddRangeAsync(reader, 2);
        }

        /// <summary>
        /// Hands the rows to the background writer (OnAsyncWrite) through a blocked queue of point
        /// (kind 1) or line (kind 2) buffers, each with an empty record of the class's fields and
        /// the default symbol, and returns once the writer is done. StepHandler hears the count
        /// after each row and stops the run by returning false; a row with too few vertices is
        /// skipped with a warning; LogHandler hears the total.
        /// </summary>
        private unsafe int AddRangeAsync(IDataReader reader, int kind)
        {
            // Fetched once for the whole run; every buffer's record receives its structure via
            // CRecord_SetStru, and the collection is disposed only in the finally block, after
            // EndAsyncWrite.
            FieldCollection fields = GetFields();
            PointSymbol pntSymbol = PointSymbol.Default;
            LineSymbol linSymbol = LineSymbol.Default;
            int count = 0, row = 0;
            // The queue records the kind, which OnAsyncWrite later reads back through cfr to
            // choose between point and line buffers. Because the queue and worker are instance
            // fields, only one bulk add can run on an instance at a time.
            _queueBuffer = NativeMethods.CBlockedQueue_New(kind, 1000);
            _batchWriteWorker = new BackgroundWorker();
            _batchWriteWorker.DoWork += new DoWorkEventHandler(OnAsyncWrite);
            // The worker starts before the first row is read, so native writes overlap the reading
            // of rows.
            _batchWriteWorker.RunWorkerAsync();
            try
            {
                while (reader.Read())
                {
                    row++;
                    // Sized to the full column count, though a point row uses only columns 0 and
                    // 1.
                    double[] xy = new double[reader.FieldCount];
                    int n = 0;
                    // The limit is 2 for points and FieldCount for lines; pairs are read until a
                    // null is met. Columns 1,2,3,4,null,6 give n = 2, and with five columns the
                    // unpaired last column is ignored.
                    for (int i = 0; i + 1 < (kind == 1 ? 2 : reader.FieldCount) && !reader.IsDBNull(i) && !reader.IsDBNull(i + 1); i += 2, n++)
                    {
                        xy[i] = reader.GetDouble(i);
                        xy[i + 1] = reader.GetDouble(i + 1);
                    }
                    // A point needs one vertex and a line two: the kind's own number.
                    if (n < kind)
                    {
                        // The warning is raised only when a handler is attached; the row is
                        // skipped either way.
                        if (WarningHandler != null)
                            WarningHandler(string.Format("第 {0} 行的坐标不足，已跳过", row));
                        continue;
                    }
                    if (kind == 1)
                    {
                        // Allocated natively with @new and handed to the queue; OnAsyncWrite
                        // passes it to cgg after writing, and this thread never touches it again.
                        PNT_BUFFER* pnt = (PNT_BUFFER*)NativeMethods.@new((uint)sizeof(PNT_BUFFER));
                        D_3DOT dot = new D_3DOT();
                        dot.dX = xy[0];
                        dot.dY = xy[1];
                        // czb adds the single vertex, with only X and Y set, to the buffer's point
                        // list.
                        NativeMethods.czb(&pnt->points, &dot);
                        NativeMethods.CRecord_SetStru(&pnt->rcd, fields._stru);
                        // Dereferencing copies the default symbol's info into the buffer by value,
                        // so each queued feature carries its own copy.
                        pnt->symbol = *pntSymbol._pntInfo;
                        NativeMethods.CBlockedQueue_Add(_queueBuffer, pnt);
                    }
                    else
                    {
                        LIN_BUFFER* lin = (LIN_BUFFER*)NativeMethods.@new((uint)sizeof(LIN_BUFFER));
                        // Pins xy so that ctr can read the first n vertex pairs from a stable
                        // address.
                        fixed (double* dots = xy)
                            NativeMethods.ctr(&lin->line, dots, n, 2, 0);
                        NativeMethods.CRecord_SetStru(&lin->rcd, fields._stru);
                        lin->symbol = *linSymbol._linInfo;
                        NativeMethods.CBlockedQueue_Add(_queueBuffer, lin);
                    }
                    // Counts features queued, not features confirmed written, and this count is
                    // both reported and returned.
                    count++;
                    // A false return ends the loop, and the finally block still runs.
                    if (StepHandler != null && !StepHandler(count))
                        break;
                }
            }
            finally
            {
                // Runs even when the reader throws, so the queue is closed and the worker disposed
                // before the exception propagates; in that case LogHandler is skipped.
                EndAsyncWrite();
                fields.Dispose();
            }
            // The logged number equals the return value.
            if (LogHandler != null)
                LogHandler(string.Format("已写入 {0} 个要素", count));
            return count;
        }

        /// <summary>
        /// 添加一个注记.
        /// </summary>
        public virtual long AddTextAnnotation(Point2D position, Record rcd, TextAnnotation annotation, long linkedFID)
        {
            Point point = new Point();
            point.X = position.X;
            point.Y = position.Y;
            return AddTextAnnotation(point, rcd, annotation, linkedFID);
        }

        /// <summary>
        /// 添加一个注记.
        /// </summary>
        public virtual unsafe long AddTextAnnotation(Point position, Record rcd, TextAnnotation annotation, long linkedFID)
        {
            return NativeMethods.CGarnebexDataCls_AddAnnotation(_clsptr, (CGeomBase*)position.Handle.ToPointer(), rcd == null ? null : rcd._rcd, annotation._pCAnnDat, linkedFID);
        }

        /// <summary>
        /// 添加一个线段.
        /// </summary>
        public long AddLine(Line line, Record rcd, LineSymbol symbol)
        {
            return AddVarLine(line.ToVarLine(), rcd, symbol);
        }

        /// <summary>
        /// 添加一个圆弧.
        /// </summary>
        public long AddCircularArc(CircularArc cirarc, Record rcd, LineSymbol symbol)
        {
            // With a null symbol, the shared LineSymbol.Default is the object whose line type is
            // switched and then restored.
            if (symbol == null)
            {
                symbol = LineSymbol.Default;
            }
            // The line type is set to Curve for this feature only; the caller's symbol gets its own
            // back afterwards. The same holds in the other curve Add methods.
            LineMode lineType = symbol.LineType;
            symbol.LineType = LineMode.Curve;
            long result = AddVarLine(cirarc.ToVarLine(), rcd, symbol);
            symbol.LineType = lineType;
            return result;
        }

        /// <summary>
        /// 添加一个椭圆弧.
        /// </summary>
        public long AddEllipticArc(EllipticArc ellarc, Record rcd, LineSymbol symbol)
        {
            if (symbol == null)
            {
                symbol = LineSymbol.Default;
            }
            LineMode lineType = symbol.LineType;
            symbol.LineType = LineMode.Curve;
            long result = AddVarLine(ellarc.ToVarLine(), rcd, symbol);
            symbol.LineType = lineType;
            return result;
        }

        /// <summary>
        /// 添加一个矩形线.
        /// </summary>
        public long AddEnvelope(Envelope envelope, Record rcd, LineSymbol symbol)
        {
            return AddVarLine(envelope.ToVarLine(), rcd, symbol);
        }

        /// <summary>
        /// 添加一个贝塞尔曲线.
        /// </summary>
        public long AddBezierCurve(BezierCurve bezier, Record rcd, LineSymbol symbol)
        {
            if (symbol == null)
            {
                symbol = LineSymbol.Default;
            }
            LineMode lineType = symbol.LineType;
            symbol.LineType = LineMode.Curve;
            long result = AddVarLine(bezier.ToVarLine(), rcd, symbol);
            symbol.LineType = lineType;
            return result;
        }

        /// <summary>
        /// 添加一个自由曲线.
        /// </summary>
        public long AddSpline(Spline spline, Record rcd, LineSymbol symbol)
        {
            if (symbol == null)
            {
                symbol = LineSymbol.Default;
            }
            LineMode lineType = symbol.LineType;
            symbol.LineType = LineMode.Curve;
            long result = AddVarLine(spline.ToVarLine(), rcd, symbol);
            symbol.LineType = lineType;
            return result;
        }

        /// <summary>
        /// 添加一个折线段.
        /// </summary>
        public long AddPath(Path path, Record rcd, LineSymbol symbol)
        {
            return AddVarLine(path.ToVarLine(), rcd, symbol);
        }

        /// <summary>
        /// 添加一个折线.
        /// </summary>
        public void AddPolyline(Polyline polyline, Record rcd, LineSymbol symbol)
        {
            foreach (var path in polyline.Paths)
            {
                AddPath(path, rcd, symbol);
            }
        }

        /// <summary>
        /// query attribute by oid
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe Boolean GetAttribute(long oid, ref Record rcd, [MarshalAs(UnmanagedType.U1)]Boolean onlyValue)
        {
            if (rcd == null)
            {
                rcd = new Record();
            }
            Boolean result;
            if (NativeMethods.daz(_clsptr, oid, rcd._rcd, onlyValue ? 1 : 0) != 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// query attribute by oid
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected unsafe Boolean GetAttribute(long oid, ref Record rcd)
        {
            if (rcd == null)
            {
                rcd = new Record();
            }
            Boolean result;
            if (NativeMethods.daz(_clsptr, oid, rcd._rcd, 0) != 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The flush write buffer data to database end.
        /// </summary>
        protected unsafe void EndAsyncWrite()
        {
            if (_queueBuffer != null)
            {
                NativeMethods.cft(_queueBuffer);
                if (_queueBuffer != null)
                    NativeMethods.cge(_queueBuffer, 1);
                _queueBuffer = null;
            }
            // The worker is disposed, and the next AddRangeAsync creates a new one.
            if (_batchWriteWorker != null)
            {
                ((IDisposable)(_batchWriteWorker)).Dispose();
                _batchWriteWorker = null;
            }
        }

        /// <summary>
        /// Runs on the worker thread. It begins batch mode with the same daj call as
        /// BeginBatchWrite, drains buffers until a dequeue returns null, then ends batch mode with
        /// dac and calls cfy on the queue.
        /// </summary>
        protected unsafe void OnAsyncWrite(object sender, DoWorkEventArgs e)
        {
            NativeMethods.cfx(_queueBuffer);
            NativeMethods.daj(_clsptr, 1000);
            // The kind stored when the queue was created picks the dequeue call; any value other
            // than 1 or 2 writes nothing but still reaches dac and cfy.
            switch (NativeMethods.cfr(_queueBuffer))
            {
                case 1:
                    {
                        PNT_BUFFER* pntTemp = null;
                        do
                        {
                            pntTemp = NativeMethods.cfz(_queueBuffer);
                            if (pntTemp == null)
                                break;
                            NativeMethods.dah(_clsptr, (CGeomBase*)pntTemp, &pntTemp->rcd, &pntTemp->symbol, 0);
                            // The record is reset before cgg receives the buffer;
                            // ResetBufferRecord explains this order.
                            ResetBufferRecord(&pntTemp->rcd);
                            if (pntTemp != null)
                                NativeMethods.cgg(pntTemp, 1);
                            pntTemp = null;
                        }
                        while (true);
                        break;
                    }
                case 2:
                    {
                        LIN_BUFFER* linTemp = null;
                        do
                        {
                            linTemp = NativeMethods.cga(_queueBuffer);
                            if (linTemp == null)
                                break;
                            NativeMethods.daf(_clsptr, (CGeomBase*)linTemp, &linTemp->rcd, &linTemp->symbol, 0);
                            // The same reset-then-release order is used for line buffers, with cgi
                            // instead of cgg.
                            ResetBufferRecord(&linTemp->rcd);
                            if (linTemp != null)
                                NativeMethods.cgi(linTemp, 1);
                            linTemp = null;
                        }
                        while (true);
                        break;
                    }
            }
            // Batch mode ends only after the queue has been fully drained.
            NativeMethods.dac(_clsptr);
            NativeMethods.cfy(_queueBuffer);
        }

        private static unsafe void ResetBufferRecord(CRecord* rcd)
        {
            // Treats the native record as an array of 32-bit words: word 1 is zeroed, and the
            // pointer that starts at word 2 is passed to crm and then zeroed. This layout is fixed
            // by the native CRecord type, so any change to that struct must be matched here or the
            // wrong memory is cleared.
            int* words = (int*)rcd;
            words[1] = 0;
            // The pointer is handed to crm before it is cleared. Clearing it first would pass zero
            // and lose the value. Not clearing it afterwards would leave it set when cgg or cgi
            // disposes the buffer.
            NativeMethods.crm(*(nint*)(words + 2));
            *(nint*)(words + 2) = 0;
        }

        /// <summary>
        /// Called from the parameterless constructor, so a new instance starts with no queue and no
        /// worker.
        /// </summary>
        protected unsafe void InitAsyncWrite()
        {
            _queueBuffer = null;
            _batchWriteWorker = null;
        }

        /// <summary>
        /// With disposing true, the worker and then the native object are released; with false, as
        /// from the finalizer, only the native object is freed.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                DisposeNative();
            }
        }

        /// <summary>
        /// SuppressFinalize stops the finalizer from running after an explicit Dispose;
        /// DisposeNative would delete nothing a second time anyway.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
