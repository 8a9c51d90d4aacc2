/*
 * Heads one zone in the addressing list. It holds that zone's item rows, links each row to itself
 * as Parent, and flags as IsOG those whose Reference appears in the old-generation list. It
 * exposes display strings for the block count, the addressed count and a "+"/"-" expand marker;
 * AddressingByListViewModel drives the marker through ChildrenAreVisibile.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Services;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.ViewModels.DirectAddressing
{
    public class GroupBAESAddressingViewModel : ViewModelBase
    {
        private readonly IResourceService _resourceService;
        private bool _childrenAreVisible;
        private string _totalBlock;
        private string _blockAddressed;
        private string _open;

        public GroupBAESAddressingViewModel(
            List<BAESAdressingItemViewModel> bAESAdressingItems, string key,List<string> oldBlocksReferences, IResourceService resourceService)
        {
            Children = bAESAdressingItems;
            Key = key;
            Open = "+";
            _resourceService = resourceService;
            // For example, 3 children give "3 " plus the translated "Blocks" and " - "; a single
            // child uses "Block".
            TotalBlock = $"{Children.Count} {_resourceService.GetTranslationFromKey(((Children.Count > 1) ? "Blocks" : "Block"))} - ";

            foreach (var child in Children)
            {
                child.Parent = this;
                // With an empty reference list IsOG keeps its default false, so every child tries
                // the new-generation path first.
                if (oldBlocksReferences.Count > 0)
                {
                    child.IsOG = oldBlocksReferences.Exists(d => d.Equals(child.Item.Reference));
                }
            }
            Notify();
        }

        public string Key { get; set; }

        public List<BAESAdressingItemViewModel> Children { get; set; }

        public bool ChildrenAreVisibile
        {
            get => _childrenAreVisible;
            set
            {
                // Open is set before the flag so the marker already matches when the
                // ChildrenAreVisibile change is raised.
                Open = value ? "-" : "+";
                SetProperty(ref _childrenAreVisible, value);
            }
        }

        public string TotalBlock
        {
            get => _totalBlock;
            set => SetProperty(ref _totalBlock, value);
        }

        public string Open
        {
            get => _open;
            set => SetProperty(ref _open, value);
        }

        public string BlockAddressed
        {
            get => _blockAddressed;
            set => SetProperty(ref _blockAddressed, value);
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Counts addressed children. The plural key is used only above one, so 0 and 1 both use
        /// "AddressedBlock". Called at construction and by each child after an exchange.
        /// </summary>
        internal void Notify() => 
            BlockAddressed = $"{Children.Count(d => d.Addressed)} {_resourceService.GetTranslationFromKey((Children.Count(d =>  d.Addressed) > 1) ? "AddressedBlocks" : "AddressedBlock")}";
    }
}
