/*
 * Appends the given text and a newline to a file named after the given program name, resolved
 * against the context's physical path.
 */
using System;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs
{
	public class prcdebugfile : GXProcedure
	{
		private GxFile AV8File;

		public prcdebugfile( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( string aP0_Pgmname, string aP1_Texto )
		{
			initialize();
			// For example, the program name "imp" appends to imp.log.
			AV8File.Source = aP0_Pgmname + ".log";
			AV8File.AppendAllText(aP1_Texto + Environment.NewLine);
		}

		public override void initialize( )
		{
			AV8File = new GxFile(context.GetPhysicalPath());
		}
	}

}
