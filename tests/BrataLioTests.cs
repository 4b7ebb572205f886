/*
 * Tests the BrataLio routed events on a Grid > Border > TextBlock tree: which handlers run on a
 * raise and in what order, Direct routing set at registration or on the arguments, removal of
 * handlers, and how Handled skips handlers unless they were added to see handled events too. The
 * assembly attribute makes xUnit run test classes one at a time.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using BrataLio.Windows.Eventing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class BrataLioTests
    {
        // Grid > Border > TextBlock; each test registers its own event, since the registries are static.
        static (Grid, Border, TextBlock) Tree()
        {
            var text = new TextBlock();
            var border = new Border { Child = text };
            var grid = new Grid();
            grid.Children.Add(border);
            return (grid, border, text);
        }

        static RoutedEventHandlerEx Log(List<string> log, string name, bool handle = false)
        {
            // Logs "name:sender type"; with handle set, the handler marks the event Handled, so
            // the ones after it run only if added with handledEventsToo.
            return (sender, e) => { log.Add(name + ":" + sender.GetType().Name); if (handle) e.Handled = true; };
        }

        [Fact]
        public void RoutedEventBubblesDirectAndRemoves()
        {
            var (grid, border, text) = Tree();
            var evt = EventManagerEx.RegisterRoutedEvent("Poke", RoutingStrategy.Bubble, typeof(RoutedEventHandlerEx), typeof(Border));
            var log = new List<string>();
            RoutedEventHandlerEx onBorder = Log(log, "border");
            text.AddHandlerEx(evt, Log(log, "text"));
            border.AddHandlerEx(evt, onBorder);
            grid.AddHandlerEx(evt, Log(log, "grid"));
            // The class handler for Border runs after the Border's own handler, as the expected
            // order below shows.
            EventManagerEx.RegisterClassHandler(typeof(Border), evt, Log(log, "class"));

            var args = new RoutedEventArgsEx(evt);
            text.RaiseEventEx(args);
            Assert.Equal(new[] { "text:TextBlock", "border:Border", "class:Border", "grid:Grid" }, log);
            Assert.Same(text, args.Source);
            // Raised on the TextBlock, the event keeps it as both Source and OriginalSource after
            // bubbling.
            Assert.Same(text, args.OriginalSource);

            log.Clear();
            // RoutingStrategy set on the arguments overrides the registered Bubble, so only the
            // TextBlock's handler runs.
            text.RaiseEventEx(new RoutedEventArgsEx(evt) { RoutingStrategy = RoutingStrategy.Direct });
            Assert.Equal(new[] { "text:TextBlock" }, log);

            log.Clear();
            border.RemoveHandlerEx(evt, onBorder);
            text.RaiseEventEx(new RoutedEventArgsEx(evt));
            // Removing the Border's instance handler leaves the Border class handler in place.
            Assert.Equal(new[] { "text:TextBlock", "class:Border", "grid:Grid" }, log);

            // An event registered Direct stays on its element; one handler on two elements, removed from one, stays on the other.
            var direct = EventManagerEx.RegisterRoutedEvent("Tap", RoutingStrategy.Direct, typeof(RoutedEventHandlerEx), typeof(Border));
            RoutedEventHandlerEx shared = Log(log, "shared");
            grid.AddHandlerEx(direct, shared);
            text.AddHandlerEx(direct, shared);
            log.Clear();
            text.RaiseEventEx(new RoutedEventArgsEx(direct));
            Assert.Equal(new[] { "shared:TextBlock" }, log);
            text.RemoveHandlerEx(direct, shared);
            grid.RaiseEventEx(new RoutedEventArgsEx(direct));
            text.RaiseEventEx(new RoutedEventArgsEx(direct));
            // The second raise on the TextBlock adds nothing, since that copy of the handler was
            // removed.
            Assert.Equal(new[] { "shared:TextBlock", "shared:Grid" }, log);
        }

        [Fact]
        public void HandledSkipsAllButHandledEventsTooHandlers()
        {
            var (grid, border, text) = Tree();
            var evt = EventManagerEx.RegisterRoutedEvent("Poke", RoutingStrategy.Bubble, typeof(RoutedEventHandlerEx), typeof(Border));
            var log = new List<string>();
            text.AddHandlerEx(evt, Log(log, "text", handle: true));
            border.AddHandlerEx(evt, Log(log, "border"));
            EventManagerEx.RegisterClassHandler(typeof(Border), evt, Log(log, "class"));
            EventManagerEx.RegisterClassHandler(typeof(Panel), evt, Log(log, "panelClass"), true);
            // Passing true here, and for the Panel class handler, asks for handled events too;
            // Grid is a Panel, so that class handler runs for the grid.
            grid.AddHandlerEx(evt, Log(log, "grid"), true);

            var args = new RoutedEventArgsEx(evt, text);
            text.RaiseEventEx(args);
            Assert.True(args.Handled);
            // The TextBlock's handler sets Handled, so the Border's instance and class handlers
            // are skipped while the grid's two handlers still run.
            Assert.Equal(new[] { "text:TextBlock", "grid:Grid", "panelClass:Grid" }, log);
            Assert.Same(text, args.Source);
        }
    }
}
