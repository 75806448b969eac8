using TaldeVik.Customization; 
using TaldeVik; 
using UnityEngine; 
using UnityEngine.Events; 
using UnityEngine.UI; 

/// <summary>
/// Receive stores the item and Execute does nothing, so activation currently has no effect.
/// </summary>
public class MenuCardActivator : MonoBehaviour, IReceiver<DataSourceItem>, ICommand
{ 
    private DataSourceItem _dataSourceItem;

    
    /// <summary>
    /// This function is invoked when the list is generated with the properies we specified in the Customization Window.
    /// You can take whatever properties you need from the DataSourceItem object (Look in the project you imported)
    /// </summary>
    /// <param name="item"></param>
    public void Receive(DataSourceItem item)
    {
        
        _dataSourceItem = item;
    }

    public void Execute()
    {
        
    }
}
