/*
 * Imports the XML vouchers of one company from a disk folder into the ComprobantesXML table.
 * executePrivate reads the origin, error and OK folder paths as company parameters, lists the
 * origin's *.xml files and loads each one through prccargararchivo. A file that fails to load is
 * copied to the error folder with a companion _Error.txt and removed. A file that loads is
 * inserted as one row and, unless the insert status is 1, moved to the OK folder. Instance fields
 * carry each file's state between steps, so initialize must run before executePrivate, and cleanup
 * commits once after the whole folder.
 */
using System;
using System.Runtime.CompilerServices;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs
{
	public class leercfeadendaaimportardedisco : GXProcedure
	{
		private short A456ComprobanteProcesado;
		private short A460ComprobanteError;
		private short AV26Posicion;
		private int AV33GXV2;
		private int GX_INS93;
		private long AV8EmpresaId;
		private long A1EmpresaId;
		private long A457ComprobanteAUXFECabID;
		private string AV31Pgmname;
		private string Gx_emsg;
		private DateTime A458ComprobanteAUXFEFechaAlta;
		private bool AV15ErrorBool;
		private bool n459ComprobanteAdenda;
		private bool n460ComprobanteError;
		private bool n461ComprobanteErrorDescripcion;
		private bool n457ComprobanteAUXFECabID;
		private bool n458ComprobanteAUXFEFechaAlta;
		private bool AV21ErrorBool1;
		private string AV17XML;
		private string A455ComprobanteXML;
		private string A459ComprobanteAdenda;
		private string A461ComprobanteErrorDescripcion;
		private string AV9ImportarCFEAdendaOrigen;
		private string AV18ImportarCFEAdendaDestinoError;
		private string AV27ImportarCFEAdendaDestinoOK;
		private string AV12filename;
		private string AV16ErrDesc;
		private string A454ComprobanteIDUnico;
		private string AV28ArchivoXMLOK;
		private string AV20ArchivoXMLError;
		private string AV24ArchivoTXTError;
		private string AV22ErrDesc1;
		private IGxDataStore dsDefault;
		private IDataStoreProvider pr_default;
		private GxFile AV14File;
		private GxDirectory AV13directory;
		private GxFileCollection AV32GXV1;

		/// <summary>
		/// Standalone constructor: builds its own context and data stores and sets IsMain, so
		/// cleanup later closes the connections this instance opened.
		/// </summary>
		public leercfeadendaaimportardedisco( )
		{
			context = new GxContext( );
			DataStoreUtil.LoadDataStores(context);
			dsDefault = context.GetDataStore("Default");
			IsMain = true;
			context.SetDefaultTheme("Classic");
		}

		/// <summary>
		/// Nested constructor: shares the caller's context, and with IsMain false cleanup leaves
		/// the caller's connections open.
		/// </summary>
		public leercfeadendaaimportardedisco( IGxContext context )
		{
			this.context = context;
			IsMain = false;
			dsDefault = context.GetDataStore("Default");
		}

		public void release( )
		{
		}

		/// <summary>
		/// Synchronous entry: stores the company id, then calls initialize before executePrivate,
		/// because initialize creates the directory, file and data store objects the loop uses.
		/// </summary>
		public void execute( long aP0_EmpresaId )
		{
			this.AV8EmpresaId = aP0_EmpresaId;
			initialize();
			executePrivate();
		}

		/// <summary>
		/// Runs the import in the background on a fresh instance that takes this context's submit
		/// configuration, so the call returns before any file is read.
		/// </summary>
		public void executeSubmit( long aP0_EmpresaId )
		{
			leercfeadendaaimportardedisco objleercfeadendaaimportardedisco;
			objleercfeadendaaimportardedisco = new leercfeadendaaimportardedisco();
			objleercfeadendaaimportardedisco.AV8EmpresaId = aP0_EmpresaId;
			objleercfeadendaaimportardedisco.context.SetSubmitInitialConfig(context);
			objleercfeadendaaimportardedisco.initialize();
			System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(executePrivateCatch),objleercfeadendaaimportardedisco);
		}

		/// <summary>
		/// Thread-pool callback: any exception is saved to the event log under "Design" and then
		/// rethrown.
		/// </summary>
		private void executePrivateCatch( Object stateInfo )
		{
			try
			{
				((leercfeadendaaimportardedisco)stateInfo).executePrivate();
			}
			catch ( Exception e )
			{
				GXUtil.SaveToEventLog("Design", e);
				throw;
			}
		}

		private void executePrivate( )
		{
			// Three company parameters give the origin folder and the two destination folders;
			// each destination is trimmed before a backslash and the file name are appended to it.
			new prcgetempresaparm(context ).execute(  AV8EmpresaId,  "ImportarCFEAdendaOrigen", out AV9ImportarCFEAdendaOrigen) ;
			new prcgetempresaparm(context ).execute(  AV8EmpresaId,  "ImportarCFEAdendaDestinoError", out AV18ImportarCFEAdendaDestinoError) ;
			new prcgetempresaparm(context ).execute(  AV8EmpresaId,  "ImportarCFEAdendaDestinoOK", out AV27ImportarCFEAdendaDestinoOK) ;
			AV13directory.Source = AV9ImportarCFEAdendaOrigen;
			new prcdebugfile(context ).execute(  AV31Pgmname,  "Ruta Origen") ;
			new prcdebugfile(context ).execute(  AV31Pgmname,  AV9ImportarCFEAdendaOrigen) ;
			// The collection is 1-based: with three files the loop reads items 1, 2 and 3 and
			// stops when the counter reaches 4; an empty folder goes straight to cleanup.
			AV33GXV2 = 1;
			AV32GXV1 = AV13directory.GetFiles("*.xml");
			while ( AV33GXV2 <= AV32GXV1.ItemCount )
			{
				AV14File = AV32GXV1.Item(AV33GXV2);
				AV12filename = AV14File.GetAbsoluteName();
				new prccargararchivo(context ).execute(  AV12filename, out  AV17XML, out  AV16ErrDesc, out  AV15ErrorBool) ;
				new prcdebugfile(context ).execute(  AV31Pgmname,  "FileName") ;
				new prcdebugfile(context ).execute(  AV31Pgmname,  AV12filename) ;
				new prcdebugfile(context ).execute(  AV31Pgmname,  "Error") ;
				new prcdebugfile(context ).execute(  AV31Pgmname,  StringUtil.BoolToStr( AV15ErrorBool)) ;
				// Only this exact declaration, with double quotes and lowercase utf-8, is removed
				// before the text is stored or written; any other spelling stays in the text.
				AV17XML = StringUtil.StringReplace( AV17XML, "<?xml version=\"1.0\" encoding=\"utf-8\"?>", "");
				if ( AV15ErrorBool )
				{
					// For destination "Err " and file "A1.xml", the trim and join give
					// "Err\A1.xml".
					AV20ArchivoXMLError = StringUtil.Trim( AV18ImportarCFEAdendaDestinoError)+"\\"+AV14File.GetName();
					AV14File.Copy(AV20ArchivoXMLError);
					// Position of the last dot minus one. For "A1.xml" the dot is at 3, giving
					// "A1" and "A1_Error.txt". For "a.b.xml" "a.b" is kept.
					AV26Posicion = (short)(StringUtil.StringSearchRev( AV14File.GetName(), ".", -1)-1);
					AV24ArchivoTXTError = StringUtil.Substring( AV14File.GetName(), 1, AV26Posicion);
					AV24ArchivoTXTError = StringUtil.Trim( AV18ImportarCFEAdendaDestinoError)+"\\"+StringUtil.Trim( AV24ArchivoTXTError)+"_Error.txt";
					// The text file is written with AV17XML, the text the load returned after the
					// declaration was stripped; the original is then deleted, so a later run does
					// not pick it up again.
					new prcgrabararchivo(context ).execute(  AV24ArchivoTXTError,  AV17XML, out  AV22ErrDesc1, out  AV21ErrorBool1) ;
					AV14File.Delete();
				}
				else
				{
					// The file name becomes ComprobanteIDUnico, and the row starts with
					// ComprobanteProcesado 0, an empty adenda and error description, error 0,
					// header id 0 and a MinValue date.
					A1EmpresaId = AV8EmpresaId;
					A454ComprobanteIDUnico = AV14File.GetName();
					A455ComprobanteXML = AV17XML;
					A459ComprobanteAdenda = "";
					n459ComprobanteAdenda = false;
					n459ComprobanteAdenda = true;
					A456ComprobanteProcesado = 0;
					A460ComprobanteError = 0;
					n460ComprobanteError = false;
					n460ComprobanteError = true;
					A461ComprobanteErrorDescripcion = "";
					n461ComprobanteErrorDescripcion = false;
					n461ComprobanteErrorDescripcion = true;
					A457ComprobanteAUXFECabID = 0;
					n457ComprobanteAUXFECabID = false;
					n457ComprobanteAUXFECabID = true;
					A458ComprobanteAUXFEFechaAlta = DateTime.MinValue;
					n458ComprobanteAUXFEFechaAlta = false;
					n458ComprobanteAUXFEFechaAlta = true;
					/* Using cursor P003E2 */
					pr_default.execute(0, new Object[] {A1EmpresaId, A454ComprobanteIDUnico, A455ComprobanteXML, A456ComprobanteProcesado, n457ComprobanteAUXFECabID, A457ComprobanteAUXFECabID, n458ComprobanteAUXFEFechaAlta, A458ComprobanteAUXFEFechaAlta, n459ComprobanteAdenda, A459ComprobanteAdenda, n460ComprobanteError, A460ComprobanteError, n461ComprobanteErrorDescripcion, A461ComprobanteErrorDescripcion});
					pr_default.close(0);
					dsDefault.SmartCacheProvider.SetUpdated("ComprobantesXML");
					// Status 1 sets Gx_err and a message, and the file stays in the origin
					// folder.
					if ( (pr_default.getStatus(0) == 1) )
					{
						context.Gx_err = 1;
						Gx_emsg = context.GetMessage( "GXM_noupdate", "");
					}
					else
					{
						context.Gx_err = 0;
						Gx_emsg = "";
						// On success the file is copied into the OK folder under the same name and
						// then deleted from the origin.
						AV28ArchivoXMLOK = StringUtil.Trim( AV27ImportarCFEAdendaDestinoOK)+"\\"+AV14File.GetName();
						AV14File.Copy(AV28ArchivoXMLOK);
						AV14File.Delete();
					}
				}
				AV33GXV2 = AV33GXV2+1;
			}
			cleanup();
		}

		public void cleanup( )
		{
			// One commit covers every insert of the run and is made only after the last file has
			// been handled.
			context.CommitDataStores("LeerCFEAdendaAImportarDeDisco");
			CloseOpenCursors();
			if ( IsMain )
			{
				context.CloseConnections();
			}
			exitApplication();
		}

		protected void CloseOpenCursors( )
		{
		}

		/// <summary>
		/// Resets every working field and builds the directory, file and provider objects;
		/// AV31Pgmname is set at the end, so each prcdebugfile call is tagged with the program
		/// name.
		/// </summary>
		public override void initialize( )
		{
			AV9ImportarCFEAdendaOrigen = "";
			AV18ImportarCFEAdendaDestinoError = "";
			AV27ImportarCFEAdendaDestinoOK = "";
			AV13directory = new GxDirectory(context.GetPhysicalPath());
			AV31Pgmname = "";
			AV32GXV1 = new GxFileCollection();
			AV14File = new GxFile(context.GetPhysicalPath());
			AV12filename = "";
			AV17XML = "";
			AV16ErrDesc = "";
			A454ComprobanteIDUnico = "";
			A455ComprobanteXML = "";
			A459ComprobanteAdenda = "";
			A461ComprobanteErrorDescripcion = "";
			A458ComprobanteAUXFEFechaAlta = DateTime.MinValue;
			Gx_emsg = "";
			AV28ArchivoXMLOK = "";
			AV20ArchivoXMLError = "";
			AV24ArchivoTXTError = "";
			AV22ErrDesc1 = "";
			pr_default = new DataStoreProvider(context, new leercfeadendaaimportardedisco__default(),
				new Object[][] {
					new Object[] {
					}
				}
			);
			/* GeneXus formulas. */
			AV31Pgmname = "LeerCFEAdendaAImportarDeDisco";
			context.Gx_err = 0;
		}

	}

	/// <summary>
	/// Holds the single cursor P003E2, an insert of one ComprobantesXML row with nine parameters,
	/// the last five nullable; GX_MASKDUPKEY is in its error mask, and executePrivate reads the
	/// outcome through getStatus(0).
	/// </summary>
	public class leercfeadendaaimportardedisco__default : DataStoreHelperBase
	{
		public override CursorDef[] getCursors( )
		{
			ParDef[] prmP003E2 = new ParDef[] {
			new ParDef("@EmpresaId"),
			new ParDef("@ComprobanteIDUnico"),
			new ParDef("@ComprobanteXML"),
			new ParDef("@ComprobanteProcesado"),
			new ParDef("@ComprobanteAUXFECabID"){Nullable=true},
			new ParDef("@ComprobanteAUXFEFechaAlta"){Nullable=true},
			new ParDef("@ComprobanteAdenda"){Nullable=true},
			new ParDef("@ComprobanteError"){Nullable=true},
			new ParDef("@ComprobanteErrorDescripcion"){Nullable=true}
			};
			return new CursorDef[] {
				new CursorDef("P003E2", "INSERT INTO ComprobantesXML(EmpresaId, ComprobanteIDUnico, ComprobanteXML, ComprobanteProcesado, ComprobanteAUXFECabID, ComprobanteAUXFEFechaAlta, ComprobanteAdenda, ComprobanteError, ComprobanteErrorDescripcion) VALUES(@EmpresaId, @ComprobanteIDUnico, @ComprobanteXML, @ComprobanteProcesado, @ComprobanteAUXFECabID, @ComprobanteAUXFEFechaAlta, @ComprobanteAdenda, @ComprobanteError, @ComprobanteErrorDescripcion)", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKDUPKEY, prmP003E2)
			};
		}
	}

}
