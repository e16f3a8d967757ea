// Stand-in for the runtime that the procedures call; no package registry serves it. It holds only
// the members that they use, hands the database work to SQLite and takes \ as the directory separator.
using System;
using System.Collections.Generic;
using System.IO;
using GeneXus.Application;
using GeneXus.Data;
using Microsoft.Data.Sqlite;

namespace GeneXus.Application
{
	public interface IGxContext
	{
		short Gx_err { get; set; }
		IGxDataStore GetDataStore( string id );
		string GetPhysicalPath( );
		string GetMessage( string id, string dflt );
		void SetDefaultTheme( string name );
		void SetSubmitInitialConfig( IGxContext ctx );
		void CommitDataStores( string name );
		void CloseConnections( );
	}

	public class GxContext : IGxContext
	{
		public Dictionary<string, GxDataStore> DataStores = new();
		public string Theme;
		string path = Directory.GetCurrentDirectory();
		public short Gx_err { get; set; }
		public IGxDataStore GetDataStore( string id ) => DataStores[id];
		public string GetPhysicalPath( ) => path;
		public string GetMessage( string id, string dflt ) => id == "GXM_noupdate" ? "The record already exists" : dflt;
		public void SetDefaultTheme( string name ) => Theme = name;
		public void SetSubmitInitialConfig( IGxContext ctx ) => path = ctx.GetPhysicalPath();
		public void CommitDataStores( string name )
		{
			foreach (GxDataStore ds in DataStores.Values)
			{
				ds.Transaction?.Commit();
				ds.Transaction = null;
			}
		}
		public void CloseConnections( )
		{
			foreach (GxDataStore ds in DataStores.Values)
				ds.Connection.Close();
		}
	}
}

namespace GeneXus.Procedure
{
	public abstract class GXProcedure
	{
		public IGxContext context;
		public bool IsMain;
		public abstract void initialize( );
		public void exitApplication( ) { }
	}
}

namespace GeneXus.Data
{
	public interface IGxDataStore
	{
		SmartCacheProvider SmartCacheProvider { get; }
	}

	public class SmartCacheProvider
	{
		public HashSet<string> Updated = new();
		public void SetUpdated( string table ) => Updated.Add(table);
	}

	public class GxDataStore : IGxDataStore
	{
		public SmartCacheProvider SmartCacheProvider { get; } = new();
		public SqliteConnection Connection;
		public SqliteTransaction Transaction;
	}
}

namespace GeneXus.Data.NTier.ADO { }

namespace GeneXus.Data.NTier
{
	public static class DataStoreUtil
	{
		public static void LoadDataStores( IGxContext ctx )
		{
			GxDataStore ds = new() { Connection = new SqliteConnection("Data Source=" + Path.GetFullPath(Environment.GetEnvironmentVariable("GX_CONNECTION_DEFAULT_DATASOURCE") ?? "gx.db")) };
			ds.Connection.Open();
			((GxContext)ctx).DataStores["Default"] = ds;
		}
	}

	[Flags]
	public enum GxErrorMask { GX_NOMASK = 0, GX_MASKDUPKEY = 1 }

	public class ParDef
	{
		public string Name;
		public bool Nullable { get; set; }
		public ParDef( string name ) => Name = name;
	}

	public class CursorDef
	{
		public string Sql;
		public GxErrorMask Mask;
		public ParDef[] Parms;
		public CursorDef( string name, string sql, GxErrorMask mask, ParDef[] parms )
		{
			Sql = sql;
			Mask = mask;
			Parms = parms;
		}
	}

	public interface IDataStoreHelper
	{
		CursorDef[] getCursors( );
		void getResults( int cursor, SqliteDataReader rslt, Object[] buf );
	}

	public abstract class DataStoreHelperBase : IDataStoreHelper
	{
		public abstract CursorDef[] getCursors( );
		public virtual void getResults( int cursor, SqliteDataReader rslt, Object[] buf ) { }
	}

	public interface IDataStoreProvider
	{
		void execute( int cursor, Object[] parms );
		void readNext( int cursor );
		int getStatus( int cursor );
		void close( int cursor );
	}

	public class DataStoreProvider : IDataStoreProvider
	{
		IGxContext context;
		IDataStoreHelper helper;
		Object[][] buffers;
		CursorDef[] cursors;
		SqliteDataReader[] readers;
		int[] status;

		public DataStoreProvider( IGxContext context, IDataStoreHelper helper, Object[][] buffers )
		{
			this.context = context;
			this.helper = helper;
			this.buffers = buffers;
			cursors = helper.getCursors();
			readers = new SqliteDataReader[cursors.Length];
			status = new int[cursors.Length];
		}

		public void execute( int cursor, Object[] parms )
		{
			GxDataStore ds = (GxDataStore)context.GetDataStore("Default");
			ds.Transaction ??= ds.Connection.BeginTransaction();
			SqliteCommand cmd = ds.Connection.CreateCommand();
			cmd.Transaction = ds.Transaction;
			cmd.CommandText = cursors[cursor].Sql;
			int i = 0;
			foreach (ParDef par in cursors[cursor].Parms)
			{
				bool isNull = par.Nullable && (bool)parms[i++];
				cmd.Parameters.AddWithValue(par.Name, isNull ? DBNull.Value : parms[i]);
				i++;
			}
			status[cursor] = 0;
			try
			{
				readers[cursor] = cmd.ExecuteReader();
			}
			catch ( SqliteException e ) when ( e.SqliteExtendedErrorCode == SQLitePCL.raw.SQLITE_CONSTRAINT_PRIMARYKEY && cursors[cursor].Mask.HasFlag(GxErrorMask.GX_MASKDUPKEY) )
			{
				status[cursor] = 1;
				return;
			}
			if ( readers[cursor].FieldCount > 0 )
				readNext(cursor);
		}

		public void readNext( int cursor )
		{
			if ( readers[cursor].Read() )
				helper.getResults(cursor, readers[cursor], buffers[cursor]);
			else
				status[cursor] = 101;
		}

		public int getStatus( int cursor ) => status[cursor];

		public void close( int cursor )
		{
			readers[cursor]?.Dispose();
			readers[cursor] = null;
		}
	}
}

namespace GeneXus.Utils
{
	public static class StringUtil
	{
		public static string BoolToStr( bool b ) => b ? "true" : "false";
		public static string StringReplace( string s, string from, string to ) => s.Replace(from, to);
		public static int StringSearchRev( string s, string find, int start ) => s.LastIndexOf(find, start < 0 ? s.Length - 1 : start - 1, StringComparison.Ordinal) + 1;
		public static string Substring( string s, int start, int len ) => s.Substring(start - 1, len);
		public static string Trim( string s ) => s.Trim();
	}

	public static class GXUtil
	{
		public static void SaveToEventLog( string source, Exception e ) => Console.Error.WriteLine(source + ": " + e);
	}

	public class GxFile
	{
		string basePath;
		public string Source;
		public int ErrCode;
		public string ErrDescription = "";
		public GxFile( string basePath ) => this.basePath = basePath;
		internal static string FullName( string basePath, string name ) => System.IO.Path.Combine(basePath, name.Replace('\\', '/'));
		string Path( string name ) => FullName(basePath, name);
		public string GetAbsoluteName( ) => Path(Source);
		public string GetName( ) => System.IO.Path.GetFileName(Path(Source));

		void Try( Action action )
		{
			ErrCode = 0;
			ErrDescription = "";
			try
			{
				action();
			}
			catch ( Exception e )
			{
				ErrCode = 1;
				ErrDescription = e.Message;
			}
		}

		public void Copy( string target ) => Try(() => File.Copy(Path(Source), Path(target), true));
		public void Delete( ) => Try(() => File.Delete(Path(Source)));
		public void WriteAllText( string text ) => Try(() => File.WriteAllText(Path(Source), text));
		public void AppendAllText( string text ) => Try(() => File.AppendAllText(Path(Source), text));
		public string ReadAllText( )
		{
			string text = "";
			Try(() => text = File.ReadAllText(Path(Source)));
			return text;
		}
	}

	public class GxFileCollection : List<GxFile>
	{
		public int ItemCount => Count;
		public GxFile Item( int i ) => this[i - 1];
	}

	public class GxDirectory
	{
		string basePath;
		public string Source;
		public GxDirectory( string basePath ) => this.basePath = basePath;
		public GxFileCollection GetFiles( string filter )
		{
			GxFileCollection files = new();
			foreach (string name in Directory.GetFiles(GxFile.FullName(basePath, Source), filter, new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive }))
				files.Add(new GxFile(basePath) { Source = name });
			return files;
		}
	}
}
