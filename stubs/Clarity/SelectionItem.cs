/*
 * Stand-in for the Clarity library's selection item (the maker's UI library is not available): one
 * entry of a selection list, pairing the item shown with the value it stands for.
 */
namespace Torritix.Clarity.MVVM
{
    public class SelectionItem<TItem, TValue>
    {
        public TItem Item { get; set; }

        public TValue Value { get; set; }
    }
}
