// Stand-in for the ProxyDllTemplate.tpl that Civil 3D keeps beside its executable, not Autodesk's template.
// Each method prints which call arrived and the values put into the placeholders; it does not read the XAML.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    using System;

    public class %SubassemblyClassName_Proxy%
    {
        static void Print(string method)
        {
            Console.WriteLine("%SubassemblyClassName_Proxy%." + method + " %XamlFileName_Proxy%.xaml %Version_Proxy%");
        }

        public void GetLogicalNames() { Print("GetLogicalNames"); }
        public void GetInputParameters() { Print("GetInputParameters"); }
        public void GetOutputParameters() { Print("GetOutputParameters"); }
        public void Draw() { Print("Draw"); }
    }
}
