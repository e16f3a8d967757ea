/*
 * Reads a file resolved against the context's physical path and returns its text, an error
 * description and an error flag. When the read succeeds, the text must also parse as XML; if it
 * does not, the parser's message replaces the description and the flag is set.
 */
using System.Xml.Linq;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs
{
	public class prccargararchivo : GXProcedure
	{
		private GxFile AV8File;

		public prccargararchivo( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( string aP0_FileName, out string aP1_Texto, out string aP2_ErrDesc, out bool aP3_Error )
		{
			initialize();
			AV8File.Source = aP0_FileName;
			aP1_Texto = AV8File.ReadAllText();
			aP2_ErrDesc = AV8File.ErrDescription;
			aP3_Error = AV8File.ErrCode != 0;
			if ( ! aP3_Error )
			{
				try
				{
					XDocument.Parse(aP1_Texto);
				}
				catch ( System.Xml.XmlException e )
				{
					aP2_ErrDesc = e.Message;
					// The text read is still returned to the caller even when it is not
					// well-formed XML.
					aP3_Error = true;
				}
			}
		}

		public override void initialize( )
		{
			AV8File = new GxFile(context.GetPhysicalPath());
		}
	}

}
