/*
 * Writes the given text to the named file, resolved against the context's physical path. It
 * returns the file object's error description and a flag that is true when its error code is
 * nonzero.
 */
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs
{
	public class prcgrabararchivo : GXProcedure
	{
		private GxFile AV8File;

		public prcgrabararchivo( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( string aP0_FileName, string aP1_Texto, out string aP2_ErrDesc, out bool aP3_Error )
		{
			// Every call builds a fresh file object, so no error state carries over from an
			// earlier call.
			initialize();
			AV8File.Source = aP0_FileName;
			AV8File.WriteAllText(aP1_Texto);
			aP2_ErrDesc = AV8File.ErrDescription;
			aP3_Error = AV8File.ErrCode != 0;
		}

		public override void initialize( )
		{
			AV8File = new GxFile(context.GetPhysicalPath());
		}
	}

}
