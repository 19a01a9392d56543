// The phone's screen as text: walks what is visible (the current page, the top popup) in tree order and gives one
// line per thing the user sees or uses. The same walk is used to find what a command acts on, so what can be
// tapped is what is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PrisaRel.Phone
{
    /// <summary>One thing on the screen.</summary>
    public sealed class Nodo
    {
        public Element Elemento { get; internal set; }
        /// <summary>The printed line (without indentation); null for things walked but not printed.</summary>
        public string Linea { get; internal set; }
        public int Nivel { get; internal set; }
        /// <summary>False when it or a container of it is disabled.</summary>
        public bool Habilitado { get; internal set; }
        /// <summary>Inside a list row (a ListView cell or an item of a CarouselView/CollectionView).</summary>
        public bool EnFila { get; internal set; }
        /// <summary>False for the items of a carousel other than its current one (not on the screen, not usable).</summary>
        public bool EnPantalla { get; internal set; } = true;
        /// <summary>"popup" or "page".</summary>
        public string Zona { get; internal set; }
    }

    static class Arbol
    {
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        public static string Unir(string s) =>
            s == null ? null : string.Join(" / ", s.Replace("\r", "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));

        public static string TextoDe(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        public static bool Tocable(Element e) =>
            e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>
        /// Only IsVisible is checked. A view with Opacity 0, with no size, or scrolled out of a
        /// ScrollView is still listed and can be used here, though on a device the user cannot see
        /// it.
        /// </summary>
        static bool Visible(Element e) => !(e is VisualElement ve) || ve.IsVisible;

        static string Nombre(Element e) => string.IsNullOrEmpty(e.StyleId) ? "" : " " + e.StyleId;

        public static string Archivo(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource f: return f.File?.Trim();
                case UriImageSource u: return u.Uri?.ToString();
                case null: return null;
                default: return source.GetType().Name;
            }
        }

        public static List<Nodo> Recorrer(Page page, string zona)
        {
            var list = new List<Nodo>();
            if (page != null)
            {
                Nombrar(page);
                Walk(page, 0, true, false, zona, list);
            }
            return list;
        }

        /// <summary>
        /// A page that builds its view in code names its controls by registering them in its own NameScope or by the
        /// fields that hold them; they get that name as StyleId, as the XAML loader does for x:Name, so the screen and
        /// the commands name them alike.
        /// </summary>
        static void Nombrar(Page page)
        {
            const System.Reflection.BindingFlags campos = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly;
            var valores = typeof(NameScope).GetField("_values", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (NameScope.GetNameScope(page) is NameScope ambito && valores?.GetValue(ambito) is Dictionary<object, string> nombres)
                foreach (var par in nombres)
                    if (par.Key is Element e && string.IsNullOrEmpty(e.StyleId)) e.StyleId = par.Value;
            // Unlike Xamarin.Forms, this writes the names of a page's view fields into those
            // views' StyleId. App code that reads StyleId therefore sees names here that it would
            // not see on a device.
            for (var tipo = page.GetType(); tipo != null && tipo.Assembly != typeof(Page).Assembly; tipo = tipo.BaseType)
                foreach (var campo in tipo.GetFields(campos))
                    if (typeof(View).IsAssignableFrom(campo.FieldType) && campo.GetValue(campo.IsStatic ? null : page) is View v && string.IsNullOrEmpty(v.StyleId))
                        v.StyleId = campo.Name;
        }

        static void Add(List<Nodo> list, Element e, string line, int level, bool enabled, bool inRow, string zona) =>
            list.Add(new Nodo { Elemento = e, Linea = line, Nivel = level, Habilitado = enabled, EnFila = inRow, Zona = zona });

        static void Walk(Element e, int level, bool enabled, bool inRow, string zona, List<Nodo> list)
        {
            if (e == null || !Visible(e)) return;
            if (e is VisualElement ve && !ve.IsEnabled) enabled = false;
            string off = enabled ? "" : " (disabled)";
            bool tap = Tocable(e);
            string tapMark = tap ? " (tap)" : "";
            switch (e)
            {
                case Label l:
                    {
                        var text = Unir(TextoDe(l));
                        if (!string.IsNullOrEmpty(text) || tap)
                            Add(list, e, "Label" + Nombre(e) + ": " + text + tapMark + off, level, enabled, inRow, zona);
                        return;
                    }
                case Entry en:
                    {
                        var text = en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : en.Text;
                        Add(list, e, "Entry" + Nombre(e) + ": \"" + text + "\"" + (string.IsNullOrEmpty(en.Placeholder) ? "" : " [" + en.Placeholder + "]")
                            + (en.IsPassword ? " (password)" : "") + (en.IsReadOnly ? " (read-only)" : "") + off, level, enabled, inRow, zona);
                        return;
                    }
                case Editor ed:
                    Add(list, e, "Editor" + Nombre(e) + ": \"" + ed.Text + "\"" + (string.IsNullOrEmpty(ed.Placeholder) ? "" : " [" + ed.Placeholder + "]") + off, level, enabled, inRow, zona);
                    return;
                case SearchBar sb:
                    Add(list, e, "SearchBar" + Nombre(e) + ": \"" + sb.Text + "\"" + (string.IsNullOrEmpty(sb.Placeholder) ? "" : " [" + sb.Placeholder + "]") + off, level, enabled, inRow, zona);
                    return;
                case Button b:
                    {
                        var text = !string.IsNullOrEmpty(b.Text) ? Unir(b.Text) : Archivo(b.ImageSource) ?? "";
                        Add(list, e, "Button" + Nombre(e) + ": [" + text + "]" + off, level, enabled, inRow, zona);
                        return;
                    }
                case ImageButton ib:
                    Add(list, e, "ImageButton" + Nombre(e) + ": [" + Archivo(ib.Source) + "]" + off, level, enabled, inRow, zona);
                    return;
                case Picker p:
                    {
                        var items = p.Items.ToList();
                        var selected = p.SelectedIndex >= 0 && p.SelectedIndex < items.Count ? items[p.SelectedIndex] : "(none)";
                        Add(list, e, "Picker" + Nombre(e) + (string.IsNullOrEmpty(p.Title) ? "" : " [" + p.Title + "]") + ": {" + string.Join(" | ", items) + "} selected: " + selected + off,
                            level, enabled, inRow, zona);
                        return;
                    }
                case DatePicker dp:
                    // The date is printed as dd/MM/yyyy whatever the picker's Format is; on a
                    // device, Format decides how the date is shown.
                    Add(list, e, "DatePicker" + Nombre(e) + ": " + dp.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + off, level, enabled, inRow, zona);
                    return;
                case TimePicker tp:
                    // The time is likewise printed as hh:mm whatever the picker's Format is.
                    Add(list, e, "TimePicker" + Nombre(e) + ": " + tp.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture) + off, level, enabled, inRow, zona);
                    return;
                case Switch sw:
                    Add(list, e, "Switch" + Nombre(e) + ": " + (sw.IsToggled ? "on" : "off") + off, level, enabled, inRow, zona);
                    return;
                case CheckBox cb:
                    Add(list, e, "CheckBox" + Nombre(e) + ": " + (cb.IsChecked ? "on" : "off") + off, level, enabled, inRow, zona);
                    return;
                case Stepper st:
                    Add(list, e, "Stepper" + Nombre(e) + ": " + st.Value.ToString(CultureInfo.InvariantCulture) + off, level, enabled, inRow, zona);
                    return;
                case Slider sl:
                    Add(list, e, "Slider" + Nombre(e) + ": " + sl.Value.ToString(CultureInfo.InvariantCulture) + off, level, enabled, inRow, zona);
                    return;
                case ActivityIndicator ai:
                    if (ai.IsRunning) Add(list, e, "ActivityIndicator" + Nombre(e) + ": running", level, enabled, inRow, zona);
                    return;
                case Image img:
                    if (tap) Add(list, e, "Image" + Nombre(e) + ": " + Archivo(img.Source) + tapMark + off, level, enabled, inRow, zona);
                    return;
                case Xamarin.Forms.Maps.Map map:
                    Add(list, e, "Map" + Nombre(e) + ": " + map.Pins.Count + (map.Pins.Count == 1 ? " pin" : " pins"), level, enabled, inRow, zona);
                    foreach (var pin in map.Pins)
                        Add(list, e, "Pin: " + pin.Label + " (" + pin.Position.Latitude.ToString(CultureInfo.InvariantCulture) + ", "
                            + pin.Position.Longitude.ToString(CultureInfo.InvariantCulture) + ")", level + 1, enabled, inRow, zona);
                    return;
                case ListView lv:
                    WalkListView(lv, level, enabled, inRow, zona, list);
                    return;
                case CarouselView cv:
                    WalkItems(cv, "CarouselView", level, enabled, zona, list);
                    return;
                case ItemsView iv:
                    WalkItems(iv, iv.GetType().Name, level, enabled, zona, list);
                    return;
            }

            int childLevel = level;
            if (tap)
            {
                Add(list, e, e.GetType().Name + Nombre(e) + tapMark + off + ":", level, enabled, inRow, zona);
                childLevel = level + 1;
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                Walk(child, childLevel, enabled, inRow, zona, list);
        }

        public static IReadOnlyList<Cell> Celdas(ListView lv)
        {
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            var cells = new List<Cell>();
            // Every row's cell is made here, including rows that a device would not have made yet
            // because they were never scrolled into view.
            for (int i = 0; i < items.Count; i++) cells.Add(items[i]);
            return cells;
        }

        static void WalkListView(ListView lv, int level, bool enabled, bool inRow, string zona, List<Nodo> list)
        {
            IReadOnlyList<Cell> cells;
            // A grouped ListView is shown here with no rows, while a device shows its groups and
            // their rows.
            try { cells = lv.IsGroupingEnabled ? new List<Cell>() : Celdas(lv); }
            catch (Exception ex) { Add(list, lv, "ListView" + Nombre(lv) + ": (cannot show rows: " + ex.Message + ")", level, enabled, inRow, zona); return; }
            Add(list, lv, "ListView" + Nombre(lv) + ": " + cells.Count + (cells.Count == 1 ? " row" : " rows") + (enabled ? "" : " (disabled)"), level, enabled, inRow, zona);
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                bool selected = lv.SelectedItem != null && Equals(cell.BindingContext, lv.SelectedItem);
                bool cellEnabled = enabled && cell.IsEnabled;
                Add(list, cell, (i + 1) + ". " + TextoDeCelda(cell) + (selected ? " (selected)" : "") + (cellEnabled ? "" : " (disabled)"), level + 1, cellEnabled, true, zona);
                if (cell is ViewCell vc && vc.View != null)
                {
                    // Walked (to tap a button or frame inside a row) but not printed: the row line shows its texts.
                    var inner = new List<Nodo>();
                    Walk(vc.View, level + 2, cellEnabled, true, zona, inner);
                    foreach (var n in inner) n.Linea = null;
                    list.AddRange(inner);
                }
            }
        }

        static void WalkItems(ItemsView iv, string kind, int level, bool enabled, string zona, List<Nodo> list)
        {
            var items = (iv.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            Add(list, iv, kind + Nombre(iv) + ": " + items.Count + (items.Count == 1 ? " item" : " items") + (enabled ? "" : " (disabled)"), level, enabled, false, zona);
            object current = iv is CarouselView cv ? cv.CurrentItem : (iv as SelectableItemsView)?.SelectedItem;
            if (iv is CarouselView cv2 && current == null && items.Count > 0)
                current = cv2.Position >= 0 && cv2.Position < items.Count ? items[cv2.Position] : items[0];
            string mark = iv is CarouselView ? " (current)" : " (selected)";
            for (int i = 0; i < items.Count; i++)
            {
                var view = VistaDe(iv, items[i]);
                var inner = new List<Nodo>();
                if (view != null) Walk(view, level + 2, enabled, true, zona, inner);
                var texts = inner.Where(n => n.Linea != null && n.Elemento is Label).Select(n => Unir(TextoDe((Label)n.Elemento))).Where(t => !string.IsNullOrEmpty(t));
                var summary = view == null ? items[i]?.ToString() : string.Join(" | ", texts);
                bool isCurrent = Equals(items[i], current);
                Add(list, view ?? (Element)iv, (i + 1) + ". " + summary + (isCurrent ? mark : ""), level + 1, enabled, true, zona);
                // A carousel shows its current item whole, the others are only summed up (and can't be used);
                // a CollectionView's rows show their texts and what is inside them can be used.
                if (!(iv is CarouselView && isCurrent))
                    foreach (var n in inner) { n.Linea = null; n.EnPantalla = !(iv is CarouselView); }
                list.AddRange(inner);
            }
        }

        /// <summary>The view of an item of a CarouselView/CollectionView, made from its ItemTemplate once and kept
        /// until ItemsSource is set again (Android binds the items anew then).</summary>
        public static View VistaDe(ItemsView iv, object item)
        {
            if (item == null) return null;
            var views = ItemViews.GetValue(iv, v =>
            {
                var d = new Dictionary<object, View>();
                v.PropertyChanged += (s, e) => { if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName) d.Clear(); };
                return d;
            });
            if (views.TryGetValue(item, out var view)) return view;
            var template = iv.ItemTemplate;
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, iv);
            if (template == null) return null;
            // A view is made for every item as soon as the item is walked, and then kept. A
            // device's CollectionView makes views only for the items in view and reuses them.
            var content = template.CreateContent();
            view = content as View ?? (content as ViewCell)?.View;
            if (view == null) return null;
            view.BindingContext = item;
            view.Parent = iv;
            views[item] = view;
            return view;
        }

        public static string TextoDeCelda(Cell cell)
        {
            switch (cell)
            {
                case TextCell tc:
                    return string.Join(" | ", new[] { Unir(tc.Text), Unir(tc.Detail) }.Where(t => !string.IsNullOrEmpty(t)));
                case SwitchCell sc:
                    return Unir(sc.Text) + ": " + (sc.On ? "on" : "off");
                case EntryCell ec:
                    return Unir(ec.Label) + ": \"" + ec.Text + "\"";
                case ViewCell vc:
                    {
                        var inner = new List<Nodo>();
                        if (vc.View != null) Walk(vc.View, 0, true, true, "", inner);
                        var parts = new List<string>();
                        foreach (var n in inner.Where(n => n.Linea != null))
                        {
                            switch (n.Elemento)
                            {
                                case Label l: parts.Add(Unir(TextoDe(l))); break;
                                case Button b: parts.Add("[" + (b.Text ?? "") + "]"); break;
                                case Entry en: parts.Add("\"" + en.Text + "\""); break;
                                case Switch sw: parts.Add(sw.IsToggled ? "on" : "off"); break;
                                case CheckBox cb: parts.Add(cb.IsChecked ? "[x]" : "[ ]"); break;
                            }
                        }
                        return string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p)));
                    }
                default:
                    return cell.GetType().Name;
            }
        }
    }
}
