/*
 * Loads the designer layout, then sets the window title and both labels from the executing
 * assembly: the product name from its AssemblyProduct attribute and the version from its assembly
 * name.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Display
{
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            string product = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
            Text = "About " + product;
            labelProductName.Text = product;
            labelVersion.Text = "Version " + assembly.GetName().Version;
        }
    }
}
