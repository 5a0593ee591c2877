namespace Subassembly
{
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using Microsoft.CSharp;

    /// <summary>
    /// Proxy class for subassembly IND_Cut_Fill_ForRailEmabnkment.
    /// </summary>
    internal class IND_Cut_Fill_ForRailEmabnkment
    {
        static Object _subassemblyProxy;
        static MethodInfo _DrawMethod;
        static MethodInfo _GetLogicalNamesMethod;
        static MethodInfo _GetInputParametersMethod;
        static MethodInfo _GetOutputParametersMethod;

        // static constructor
        static IND_Cut_Fill_ForRailEmabnkment()
        {
            string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string proxyDLLFile = Path.Combine(currentPath, "8ee423f4b08f4a6cb9d9b2f6ec35308a_Proxy.dll");//dll should have no other code dependency
            // The template is looked up beside the host executable, while the proxy DLL sits
            // beside this assembly.
            string runningPath = Path.GetDirectoryName(Application.ExecutablePath);
            string proxyDLLTemplateFile = Path.Combine(runningPath, "ProxyDllTemplate.tpl");

            //The 'proxyDLLFile' is dynamically created from the proxyDLLTemplateFile template. If one modified the template file,
            //the 'proxyDLLFile' will be overwritten, since it is generated from proxyDLLTemplateFile.

            //Check if we need to update proxyDLLFile again
            bool brebuildProxyDLLFile = false;
            if (!File.Exists(proxyDLLFile))
                brebuildProxyDLLFile = true;
            else if (File.Exists(proxyDLLTemplateFile))
            {
                var dllTime = File.GetLastWriteTime(proxyDLLFile);
                var templateFileTime = File.GetLastWriteTime(proxyDLLTemplateFile);
                // Rebuild only when the template is strictly newer than the proxy DLL; equal
                // timestamps keep the existing DLL.
                if (dllTime < templateFileTime)
                    brebuildProxyDLLFile = true;
            }
            else
            {
                //the proxyDLLFile exists, but there is no proxyDLLTemplateFile to rebuild it from
            }

            if (brebuildProxyDLLFile)
            {
                //create the proxy source code from template
                String sourceCodes = File.ReadAllText(proxyDLLTemplateFile);
                // Placeholder text must match the template exactly; a placeholder with no matching
                // Replace stays in the source unchanged.
                sourceCodes = sourceCodes.Replace("%SubassemblyClassName_Proxy%", "IND_Cut_Fill_ForRailEmabnkment");
                sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "8ee423f4b08f4a6cb9d9b2f6ec35308a");
                sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.3.854.0");

                //compile and create 8ee423f4b08f4a6cb9d9b2f6ec35308a_Proxy.dll based on the proxy source code
                string[] assembliesReferenced = new string[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };

                // Deleting first means a failed compile leaves no DLL, so the next load rebuilds
                // rather than loading an outdated proxy.
                if (File.Exists(proxyDLLFile))
                    File.Delete(proxyDLLFile);

                CompileCodes(sourceCodes, assembliesReferenced, proxyDLLFile);
            }

            // Any exception thrown in this static constructor reaches callers as a
            // TypeInitializationException, and the type stays unusable for the rest of the
            // AppDomain.
            InitializeMethods(proxyDLLFile);
        }

        static void InitializeMethods(String dllFile)
        {
            try
            {
                Assembly myDLL = Assembly.LoadFrom(dllFile);

                Type myType = myDLL.GetType("Autodesk.SubassemblyComposer.CivilRuntime.IND_Cut_Fill_ForRailEmabnkment", true);
                // GetMethod returns null rather than throwing for a missing name, so the failure
                // appears only when the matching wrapper is called.
                _DrawMethod = myType.GetMethod("Draw");
                _GetLogicalNamesMethod = myType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = myType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = myType.GetMethod("GetOutputParameters");

                // Fields are static, so every wrapper instance shares this one proxy object.
                _subassemblyProxy = Activator.CreateInstance(myType);//create the subassemby object instance              
            }
            catch (Exception e)
            {
                throw new System.ApplicationException("Failed to load the proxy assembly " + dllFile, e);
            }                       
        }

        /// <summary>
        /// Compile soruce code content and output result to outputDLLPath dll file   
        /// <paramref name="sourceCodes"/>,
        /// <paramref name="assembliesReferenced"/>
        /// </summary>
        static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument requests debug information for the generated DLL.
            var compilerParameters = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            compilerParameters.GenerateExecutable = false;

            using (var csc = new CSharpCodeProvider())
            {
                var results = csc.CompileAssemblyFromSource(compilerParameters, sourceCodes);
                if (results.Errors.HasErrors)
                {                
                    throw new System.ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
                }
            }
        }

        //dynamically created functions
        public void Draw() 
        {
            // Exceptions from the proxy arrive wrapped in TargetInvocationException, and the
            // return value is discarded.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);          
        }

        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }//end of original class


}
