using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.VisualBasic;
using MWLib;
using PIEHid32Net;

namespace MW3r
{
	public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
	{
		private static readonly string[] ScriptReferences =
		{
			"mscorlib.dll", "System.dll", "System.Core.dll", "System.Data.dll", "System.Drawing.dll",
			"System.Windows.Forms.dll", "System.Xml.dll", "System.Xml.Linq.dll", "Microsoft.VisualBasic.dll"
		};

		private static List<MetadataReference> scriptReferences;

		private static bool embedVbCoreRuntime;

		/// <summary>
		/// Compiles a device script (VB.NET) in memory against the framework and Interfaces.dll; the errors come back
		/// as CodeDom CompilerErrors (ErrorNumber "BC....", Line, ErrorText), the assembly as CompiledAssembly.
		/// </summary>
		private static CompilerResults CompileScript(string source)
		{
			CompilerResults results = new CompilerResults(new TempFileCollection());
			if (scriptReferences == null)
			{
				List<MetadataReference> references = new List<MetadataReference>();
				string frameworkDir = Path.GetDirectoryName(typeof(object).Assembly.Location);
				foreach (string name in ScriptReferences)
				{
					string path = Path.Combine(frameworkDir, name);
					if (File.Exists(path))
					{
						references.Add(MetadataReference.CreateFromFile(path));
					}
				}
				references.Add(MetadataReference.CreateFromFile(Path.Combine(MW.STARTDIR, MW.INTERFACELIBPATH)));
				// without the Visual Basic runtime library (Mono) the compiler embeds the core of it in the script
				embedVbCoreRuntime = !File.Exists(Path.Combine(frameworkDir, "Microsoft.VisualBasic.dll"));
				scriptReferences = references;
			}
			VisualBasicCompilation compilation = VisualBasicCompilation.Create(
				"Script" + Guid.NewGuid().ToString("N"),
				new SyntaxTree[] { VisualBasicSyntaxTree.ParseText(source ?? "") },
				scriptReferences,
				new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary).WithEmbedVbCoreRuntime(embedVbCoreRuntime));
			using (MemoryStream assemblyStream = new MemoryStream())
			{
				EmitResult emitResult = compilation.Emit(assemblyStream);
				foreach (Diagnostic diagnostic in emitResult.Diagnostics)
				{
					if (diagnostic.Severity == DiagnosticSeverity.Error)
					{
						FileLinePositionSpan span = diagnostic.Location.GetLineSpan();
						results.Errors.Add(new CompilerError("", span.StartLinePosition.Line + 1, span.StartLinePosition.Character + 1, diagnostic.Id, diagnostic.GetMessage()));
					}
				}
				if (emitResult.Success)
				{
					results.CompiledAssembly = Assembly.Load(assemblyStream.ToArray());
				}
			}
			return results;
		}
	}
}
