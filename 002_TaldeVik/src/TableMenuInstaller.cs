/*
 * Registers the two factories TableMenu injects: tab buttons are new instances of the assigned
 * prefab, and tabs are built from a name string by TabFactory.
 */
using TaldeVik.Environment.Factories;
using UnityEngine;
using Zenject;

public class TableMenuInstaller : MonoInstaller
{
    [SerializeField]
    TableMenuTabButton tabButtonPrefab;
    
    public override void InstallBindings()
    {
        #region create factories
        Container.BindFactory<TableMenuTabButton, TableMenuTabButton.Factory>().FromComponentInNewPrefab(tabButtonPrefab);
        
        Container.BindFactory<string, TabBase, TabBase.Factory>().FromFactory<TabFactory>();
        #endregion
    }
}
