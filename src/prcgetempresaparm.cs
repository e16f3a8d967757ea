/*
 * Looks up a single company parameter value by company id and parameter name with one SQL cursor,
 * and returns an empty string when no row matches.
 */
using System;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using Microsoft.Data.Sqlite;
namespace GeneXus.Programs
{
	public class prcgetempresaparm : GXProcedure
	{
		private long AV8EmpresaId;
		private string AV9EmpresaParmNombre;
		private string AV10EmpresaParmValor;
		/// <summary>
		/// One-slot buffer that the data store fills. getResults writes the selected column into
		/// index 0.
		/// </summary>
		private string[] P00012_A3EmpresaParmValor;
		private IDataStoreProvider pr_default;

		public prcgetempresaparm( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( long aP0_EmpresaId, string aP1_EmpresaParmNombre, out string aP2_EmpresaParmValor )
		{
			this.AV8EmpresaId = aP0_EmpresaId;
			this.AV9EmpresaParmNombre = aP1_EmpresaParmNombre;
			// This must run after the inputs are stored and before the cursor executes, because it
			// builds the provider and resets the result to "".
			initialize();
			/* Using cursor P00012 */
			pr_default.execute(0, new Object[] {AV8EmpresaId, AV9EmpresaParmNombre});
			// Status 101 means no row was read. The result then keeps the "" set in initialize.
			if ( pr_default.getStatus(0) != 101 )
			{
				AV10EmpresaParmValor = P00012_A3EmpresaParmValor[0];
			}
			// Only the first matching row is used. Closing disposes the reader so the cursor can
			// be executed again.
			pr_default.close(0);
			aP2_EmpresaParmValor = this.AV10EmpresaParmValor;
		}

		public override void initialize( )
		{
			AV10EmpresaParmValor = "";
			P00012_A3EmpresaParmValor = new string[] {""};
			// The same array instance is handed to the provider, so a row read during execute
			// shows up in P00012_A3EmpresaParmValor[0].
			pr_default = new DataStoreProvider(context, new prcgetempresaparm__default(),
				new Object[][] {
					new Object[] {
					P00012_A3EmpresaParmValor
					}
				}
			);
		}
	}

	public class prcgetempresaparm__default : DataStoreHelperBase
	{
		public override CursorDef[] getCursors( )
		{
			return new CursorDef[] {
				new CursorDef("P00012", "SELECT EmpresaParmValor FROM EmpresaParm WHERE EmpresaId = @EmpresaId AND EmpresaParmNombre = @EmpresaParmNombre", GxErrorMask.GX_NOMASK, new ParDef[] {new ParDef("@EmpresaId"), new ParDef("@EmpresaParmNombre")})
			};
		}

		/// <summary>
		/// Column 0 is EmpresaParmValor, the only column the cursor selects.
		/// </summary>
		public override void getResults( int cursor, SqliteDataReader rslt, Object[] buf )
		{
			((string[]) buf[0])[0] = rslt.GetString(0);
		}
	}

}
