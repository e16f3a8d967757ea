/*
 * xUnit tests that run the import procedure for company 1 against a fresh SQLite database in a new
 * temporary working directory. They check which rows are stored and which folder each file ends up
 * in.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Programs;
using Microsoft.Data.Sqlite;
using Xunit;

public class ImportTests
{
	public ImportTests( )
	{
		// xUnit builds a new instance for every test, so each test gets its own directory and
		// gx.db. The working directory is process-wide, so the stub context's path and its default
		// database resolve here.
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		Db(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
		foreach (string folder in new[] {"Origen", "DestinoOK", "DestinoError"})
			Db("INSERT INTO EmpresaParm VALUES (1, @p0, @p1)", "ImportarCFEAdenda" + folder, Directory.CreateDirectory(folder).FullName);
	}

	static string Db( string sql, params object[] parms )
	{
		using SqliteConnection connection = new("Data Source=gx.db;Pooling=False");
		connection.Open();
		SqliteCommand cmd = connection.CreateCommand();
		cmd.CommandText = sql;
		for (int i = 0; i < parms.Length; i++)
			cmd.Parameters.AddWithValue("@p" + i, parms[i]);
		return cmd.ExecuteScalar()?.ToString();
	}

	/// <summary>
	/// Space-joined file names in ordinal order. An empty folder gives "".
	/// </summary>
	static string Files( string folder ) => string.Join(" ", Directory.GetFiles(folder).Select(Path.GetFileName).Order(StringComparer.Ordinal));

	[Fact]
	public void ExecuteStoresReadableFilesAndSetsAsideMalformedOnes( )
	{
		File.WriteAllText("Origen/A1.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><a/>");
		File.WriteAllText("Origen/B2.xml", "<b/>");
		File.WriteAllText("Origen/C3.v.xml", "<c>");
		new leercfeadendaaimportardedisco().execute(1);
		// Rows are ordered by ComprobanteIDUnico. The coalesce gives '' when all optional columns
		// are null, which is why each row ends with a space. The malformed C3.v.xml gets no row.
		Assert.Equal("1 A1.xml <a/> 0 ;1 B2.xml <b/> 0 ", Db("SELECT group_concat(concat_ws(' ', EmpresaId, ComprobanteIDUnico, ComprobanteXML, ComprobanteProcesado, coalesce(ComprobanteAUXFECabID, ComprobanteAUXFEFechaAlta, ComprobanteAdenda, ComprobanteError, ComprobanteErrorDescripcion, '')), ';') FROM (SELECT * FROM ComprobantesXML ORDER BY 2)"));
		Assert.Equal("A1.xml B2.xml", Files("DestinoOK"));
		// The malformed file is moved together with a text file holding its content. The suffix
		// goes before the last ".xml", so the inner ".v" is kept.
		Assert.Equal("C3.v.xml C3.v_Error.txt", Files("DestinoError"));
		Assert.Equal("<c>", File.ReadAllText("DestinoError/C3.v_Error.txt"));
		Assert.Equal("", Files("Origen"));
	}

	[Fact]
	public void ExecuteKeepsTheStoredReceiptOfAKnownFileName( )
	{
		Db("INSERT INTO ComprobantesXML (EmpresaId, ComprobanteIDUnico, ComprobanteXML, ComprobanteProcesado) VALUES (1, @p0, @p1, 1)", "A1.xml", "<old/>");
		File.WriteAllText("Origen/A1.xml", "<new/>");
		// A context of its own lets the test read Gx_err after the run.
		GxContext context = new();
		DataStoreUtil.LoadDataStores(context);
		new leercfeadendaaimportardedisco(context).execute(1);
		Assert.Equal(1, context.Gx_err);
		Assert.Equal("<old/>", Db("SELECT group_concat(ComprobanteXML) FROM ComprobantesXML"));
		// After the failed insert, the file stays in Origen instead of being moved.
		Assert.Equal("A1.xml", Files("Origen"));
	}

	[Fact]
	public void ExecuteSubmitImportsInTheBackground( )
	{
		File.WriteAllText("Origen/A1.xml", "<a/>");
		new leercfeadendaaimportardedisco().executeSubmit(1);
		// Polls up to 100 times at 100 ms, about 10 seconds, until the background run stores a
		// row.
		for (int i = 0; i < 100 && Db("SELECT count(*) FROM ComprobantesXML") == "0"; i++)
			Thread.Sleep(100);
		Assert.Equal("<a/>", Db("SELECT ComprobanteXML FROM ComprobantesXML"));
		Assert.Equal("A1.xml", Files("DestinoOK"));
	}
}
