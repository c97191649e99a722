/*
 * Loads the named type from the given assembly, reflects it into service descriptions and schemas
 * under a localhost .asmx URL, imports them as SOAP client code into the given namespace, replaces
 * each generated constructor's body so the URL comes from configuration, and writes C# to the
 * output file. Returns 1 when the import yields no code and 0 otherwise.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Web.Services.Description;

// Build tool: writes the client proxy of a web service class (what "Add Web Reference" made),
// reflected from the compiled service. The proxy reads its URL from appSettings[<namespace>.<class>].
// Usage: ProxyGen <service.dll> <service type> <proxy namespace> <output .cs>
class ProxyGen
{
	static int Main(string[] args)
	{
		// GetType with true throws when the type is not found, and too few arguments throw before
		// any output is written.
		Type type = Assembly.LoadFrom(args[0]).GetType(args[1], true);
		ServiceDescriptionReflector reflector = new ServiceDescriptionReflector();
		reflector.Reflect(type, "http://localhost/" + type.Name + ".asmx");

		ServiceDescriptionImporter importer = new ServiceDescriptionImporter();
		importer.ProtocolName = "Soap";
		importer.Style = ServiceDescriptionImportStyle.Client;
		foreach (ServiceDescription description in reflector.ServiceDescriptions)
			importer.AddServiceDescription(description, null, null);
		foreach (System.Xml.Schema.XmlSchema schema in reflector.Schemas)
			importer.Schemas.Add(schema);

		CodeNamespace ns = new CodeNamespace(args[2]);
		CodeCompileUnit unit = new CodeCompileUnit();
		unit.Namespaces.Add(ns);
		ServiceDescriptionImportWarnings warnings = importer.Import(ns, unit);
		// NoCodeGenerated is one flag among the combined warnings, so it is tested by mask.
		if ((warnings & ServiceDescriptionImportWarnings.NoCodeGenerated) != 0)
		{
			Console.Error.WriteLine("ProxyGen: no code generated (" + warnings + ")");
			return 1;
		}

		foreach (CodeTypeDeclaration decl in ns.Types)
			foreach (CodeTypeMember member in decl.Members)
				if (member is CodeConstructor)
				{
					CodeConstructor ctor = (CodeConstructor)member;
					// Clearing drops the generated Url assignment; namespace WebReference and
					// class VirtualMachineService, for example, read the key
					// WebReference.VirtualMachineService, and with no such key Url keeps its
					// default.
					ctor.Statements.Clear();
					ctor.Statements.Add(new CodeSnippetStatement("            string url = System.Configuration.ConfigurationManager.AppSettings[\""
						+ args[2] + "." + decl.Name + "\"];\n            if (url != null)\n                this.Url = url;"));
				}

		// Disposing the writer flushes the generated code to the file before returning 0.
		using (StreamWriter writer = new StreamWriter(args[3]))
			CodeDomProvider.CreateProvider("CSharp").GenerateCodeFromCompileUnit(unit, writer, new CodeGeneratorOptions());
		return 0;
	}
}
