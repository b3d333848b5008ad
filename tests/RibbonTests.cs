/*
 * Tests of the XML that ValradexRibbon serves for each Outlook ribbon id, and of the methods it
 * names. After loading the ribbon through its onLoad callback, they check that each served ribbon
 * uses that callback and that appointments get none. They then check by reflection that every
 * onLoad, onAction and get attribute names a public method with the parameter and return types the
 * test expects for that attribute.
 */
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using PrivaVan;
using Xunit;

namespace Valradex.Tests
{
    public class RibbonTests
    {
        /// <summary>
        /// The three ids that must get XML; the appointment id is checked separately to get null.
        /// </summary>
        private static readonly string[] RibbonIds =
            { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Compose", "Microsoft.Outlook.Mail.Read" };

        // As Office does: the ribbon is created, then its onLoad hands it the IRibbonUI.
        private static ValradexRibbon LoadRibbon()
        {
            var ribbon = new ValradexRibbon();
            ribbon.ComposeRibbon_Load(new FakeRibbonUI());
            return ribbon;
        }

        [Fact]
        public void GetCustomUIServesTheRibbonsAndNoneForAppointments()
        {
            var ribbon = LoadRibbon();

            foreach (var id in RibbonIds)
                Assert.Equal("ComposeRibbon_Load", (string)XDocument.Parse(ribbon.GetCustomUI(id)).Root.Attribute("onLoad"));
            Assert.Contains("id=\"PaneToggleButton\"", ribbon.GetCustomUI("Microsoft.Outlook.Mail.Read"));
            Assert.Null(ribbon.GetCustomUI("Microsoft.Outlook.Appointment"));
        }

        [Fact]
        public void EveryCallbackTheRibbonsNameTakesWhatOfficePasses()
        {
            var ribbon = LoadRibbon();
            // Collects (element, attribute, method) triples from all three documents; Distinct
            // drops callbacks that several ribbons share.
            var callbacks = RibbonIds
                .SelectMany(id => XDocument.Parse(ribbon.GetCustomUI(id)).Root.DescendantsAndSelf())
                .SelectMany(e => e.Attributes().Where(a => a.Name.LocalName == "onLoad" || a.Name.LocalName == "onAction" || a.Name.LocalName.StartsWith("get"))
                    .Select(a => (Element: e.Name.LocalName, Attribute: a.Name.LocalName, Method: a.Value)))
                .Distinct()
                .ToList();

            Assert.NotEmpty(callbacks);
            foreach (var callback in callbacks)
            {
                // Looks up public methods by name only, so two overloads of one name would make
                // GetMethod throw AmbiguousMatchException.
                var method = typeof(ValradexRibbon).GetMethod(callback.Method);
                Assert.True(method != null, callback.Method + " is missing");
                var parameters = method.GetParameters().Select(p => p.ParameterType).ToArray();

                switch (callback.Attribute)
                {
                    case "onLoad":
                        Assert.Equal(new[] { typeof(IRibbonUI) }, parameters);
                        break;
                    case "onAction":
                        // A toggleButton's onAction must also take the pressed state as a bool.
                        Assert.Equal(callback.Element == "toggleButton"
                            ? new[] { typeof(IRibbonControl), typeof(bool) }
                            : new[] { typeof(IRibbonControl) }, parameters);
                        break;
                    default:
                        Assert.Equal(new[] { typeof(IRibbonControl) }, parameters);
                        // getImage must return Bitmap, getLabel string, and any other get
                        // attribute bool.
                        var returns = callback.Attribute == "getImage" ? typeof(Bitmap)
                            : callback.Attribute == "getLabel" ? typeof(string) : typeof(bool);
                        Assert.True(returns == method.ReturnType, callback.Method + " returns " + method.ReturnType);
                        break;
                }
            }
        }
    }
}
