/*
 * Defines what the apps configuration view exposes: three commands, settable flags, indices and
 * texts for the production, test and Cortana apps and for three custom apps, plus get-only arrays
 * and Visibility values. The settable members are targets the view can write back through
 * bindings, while the get-only ones are only read by the view. It extends IViewModelBase, so it
 * also carries IsUIEnabled and change notification.
 */
using MvaAppApiShared.Settings;
using System.Windows;
using System.Globalization;
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public interface IAppsConfigurationViewModel : IViewModelBase
    {
        ICommand GetAppsConfigurationInfo { get; }
        ICommand GetCurrentAppsConfig { get; }
        ICommand UpdateAppsConfig { get; }

        bool UseProductionApps { get; set; }
        bool UseTestApps { get; set; }
        bool UseCortanaApp { get; set; }
        bool UseMvaAppOne { get; set; }
        bool UseMvaAppTwo { get; set; }
        bool UseMvaAppThree { get; set; }
        bool UseCustomLanguage { get; set; }
        bool MvaAppOneUseCustomModel { get; set; }
        bool MvaAppTwoUseCustomModel { get; set; }
        bool MvaAppThreeUseCustomModel { get; set; }
        int MvaAppOneSelectedModelIndex { get; set; }
        int MvaAppTwoSelectedModelIndex { get; set; }
        int MvaAppThreeSelectedModelIndex { get; set; }
        int CortanaSelectedModelIndex { get; set; }
        int LcidSeletedIndex { get; set; }
        string CustomLanguageText { get; set; }
        string MvaAppOneCustomDisplayName { get; set; }
        string MvaAppOneCustomGuid { get; set; }
        string MvaAppTwoCustomDisplayName { get; set; }
        string MvaAppTwoCustomGuid { get; set; }
        string MvaAppThreeCustomDisplayName { get; set; }
        string MvaAppThreeCustomGuid { get; set; }
        CultureInfo[] Lcids { get; }
        /// <summary>
        /// Models come as KeywordActivationModel arrays from the shared settings namespace, with a
        /// separate array for Cortana.
        /// </summary>
        KeywordActivationModel[] KeywordActivationModels { get; }
        KeywordActivationModel[] CortanaKeywordActivationModels { get; }
        /// <summary>
        /// Get-only Visibility values are read by the view, which cannot set them.
        /// </summary>
        Visibility CommonAppConfigurationControlsVisibility { get; }
        Visibility CustomLanguageTextBoxVisibility { get; }
        Visibility LanguageComboBoxVisibility { get; }

        Visibility MvaApplicationOneModelComboBoxVisibility { get; }
        Visibility MvaAppOneCustomModelVisibility { get; }

        Visibility MvaApplicationTwoModelComboBoxVisibility { get; }
        Visibility MvaAppTwoCustomModelVisibility { get; }
        Visibility MvaApplicationThreeModelComboBoxVisibility { get; }
        Visibility MvaAppThreeCustomModelVisibility { get; }
    }
}
