using System.Collections.Generic;

namespace SelleDor
{
    /// <summary>
    /// What the forms and documents list shows, and its filter.
    /// </summary>
    public interface FormsAndDocsDisplaySource
    {
        List<FormOrDocEntry> displayEntries { get; }

        void onSelectFilter();
    }
}
