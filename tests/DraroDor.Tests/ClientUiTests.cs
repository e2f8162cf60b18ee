/*
 * Checks the client's forms, images, texts and one list control without running the program's
 * message loop. Start brings the program up the way App.Main would, with server and GPS off, for
 * the test that builds every form directly. The image and language test needs no start. The
 * message row test is wrapped in Harness.Run so that a running program is there while the row is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiteVo.DRABETRO.DriverClient;
using MiteVo.DRABETRO.DriverClient.Controls;
using Xunit;

namespace DraroDor.Tests
{
    public class ClientUiTests
    {
        /// <summary>
        /// Starts the client as App.Main would (no server, no GPS) without its message loop.
        /// </summary>
        private static AppInstance Start()
        {
            // Settings.xml is written next to the assembly before Initialization reads it and
            // deleted afterwards. App.Instance is set first so that code reading it during
            // Initialization finds this object.
            string dir = Path.GetDirectoryName(typeof(AppInstance).Assembly.Location);
            string settings = Path.Combine(Path.Combine(dir, "Data"), "Settings.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(settings));
            File.WriteAllText(settings, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                              "<add key=\"ServerAutoConnect\" value=\"False\" /><add key=\"GPSAutoConnect\" value=\"False\" />" +
                              "</appSettings></configuration>");
            var app = new AppInstance();
            typeof(App).GetProperty("Instance", BindingFlags.Public | BindingFlags.Static).SetValue(null, app, null);
            app.Initialization();
            File.Delete(settings);
            return app;
        }

        [Fact]
        public void EveryFormIsCreatedWithItsResources()
        {
            var app = Start();
            var failed = new List<string>();
            try
            {
                // Only concrete Form types with a public parameterless constructor are built,
                // since Activator.CreateInstance needs one.
                var forms = typeof(AppInstance).Assembly.GetTypes().Where(t => typeof(Form).IsAssignableFrom(t) && !t.IsAbstract
                                                                                && t.GetConstructor(Type.EmptyTypes) != null);
                foreach (var type in forms)
                {
                    try
                    {
                        // CreateControl forces each form's handle and child controls to be made,
                        // which is where missing resources show up. Errors are collected rather
                        // than thrown, with InnerException unwrapping what Activator wraps, so one
                        // run lists every broken form.
                        using (var form = (Form)Activator.CreateInstance(type))
                            form.CreateControl();
                    }
                    catch (Exception ex)
                    {
                        failed.Add(type.Name + ": " + (ex.InnerException ?? ex));
                    }
                }
                Assert.True(failed.Count == 0, string.Join("\n", failed));
                // A known form must be in the set, so the check cannot pass just because the
                // search found no forms at all.
                Assert.Contains(forms, t => t.Name == "frmVerticalViewTaximetr");
            }
            finally
            {
                app.Exit(true);
            }
        }

        [Fact]
        public void ImagesAreBitmapsAndTheLanguageSwitchesTheTexts()
        {
            Assert.IsType<Bitmap>(Images.Splash);
            Assert.IsType<Bitmap>(Images.Checked);
            // CultureName is static and read by other tests, so the culture is saved here and put
            // back in finally.
            string culture = Strings.CultureName;
            try
            {
                Strings.CultureName = "ru";
                Assert.Equal("Заказы", Strings.StrOrders);
                Assert.Equal("Страница 2 из 3", string.Format(Strings.StrPreferencesPage, 2, 3));
                Strings.CultureName = "en";
                Assert.Equal("Orders", Strings.StrOrders);
                // A key missing from a table reads as empty, so the designer text stays.
                Assert.Equal(string.Empty, Strings.Get("noSuchKey"));
            }
            finally
            {
                Strings.CultureName = culture;
            }
        }
    
        [Fact]
        public void ADoubleTapOnAMessageRowOpensItsText()
        {
            // The row takes the message font of the running program.
            Harness.Run(null, () => Harness.Ui(() =>
            {
                // Two presses at the same point count as a double tap and raise OnItemDoubleClick
                // once with the text checked below. The first press alone raises nothing.
                using (var row = new MessageListItem(new MessageItem(string.Empty, "Hello", string.Empty, "7", DateTime.Now, MessageType.Text,
                                                                     true, CorrespondenceType.Chat, -1, 0, -1), null))
                {
                    var opened = new List<string>();
                    row.OnItemDoubleClick += opened.Add;
                    // OnMouseDown is protected on Control, so it is called through reflection with
                    // a left button press at (5, 5).
                    MethodInfo press = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                    var at = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
                    press.Invoke(row, new object[] { at });
                    Assert.Empty(opened);
                    press.Invoke(row, new object[] { at });
                    Assert.Equal(new[] { "7: Hello" }, opened);
                    // A third press starts a new tap.
                    press.Invoke(row, new object[] { at });
                    Assert.Single(opened);
                }
            }));
        }
    }
}
