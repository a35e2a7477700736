/*
 * Builds the server URLs for account, data and info requests from format templates held in a
 * GameSettingsAsset set in the Inspector. Each endpoint method formats a URL template with the
 * server protocol, the host string built in Start and the project name. It then appends a second
 * template filled with the sub-project name and the call's arguments. The support and
 * user-agreement methods follow their own patterns.
 */
using System;
using System.Reflection;
using UnityEngine;

public class CommunicationManager : SingletonNode<CommunicationManager>
{
    [SerializeField]
    GameSettingsAsset masterGameSettings;

    CommunicationEngine comEngine;

    /// <summary>
    /// Stays null until Start runs; string.Format inserts null as empty text, so URLs built earlier
    /// lack the host part.
    /// </summary>
    string confDNSString;

    public CommunicationManager()
    {
    }

    void Start()
    {
        // The production DNS template is filled with the project name once and reused by every
        // endpoint URL.
        confDNSString = string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.CONFIG_DNS_PROD),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.PROJECT_NAME));
    }

    public string GetSignUpUrl(string uuid, int resource_id, string version)
    {
        // Arguments fill the parameter template in the order shown: sub-project name as {0}, then
        // version, resource_id and uuid, so the template's placeholders must follow this order.
        string param = string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.USER_CREATE_PARAM),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SUB_PROJECT_NAME),
            version, resource_id, uuid);
        return string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.USER_CREATE_URL),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SERVER_PROTOCOL),
            confDNSString,
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.PROJECT_NAME)) + param;
    }

    public string GetCheckUrl(string uuid, int resource_id, string version, string user_id)
    {
        // Uses the same layout as the sign-up URL, with user_id added as {4}.
        string param = string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.USER_CHECK_PARAM),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SUB_PROJECT_NAME),
            version, resource_id, uuid, user_id);
        return string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.USER_CHECK_URL),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SERVER_PROTOCOL),
            confDNSString,
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.PROJECT_NAME)) + param;
    }

    public string GetInfoUrl(int page, int limit)
    {
        string param = string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.COM_INFO_URL_PARAM), masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SUB_PROJECT_NAME), page, limit);
        return string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.COM_INFO_URL),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SERVER_PROTOCOL),
            confDNSString,
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.PROJECT_NAME)) + param;
    }

    public string GetDataStoreUrl(string uuid, string version, string user_id, string save_data)
    {
        // The order differs from the sign-up parameters: user_id is {1}, uuid {2}, version {3} and
        // save_data {4}, each inserted without escaping.
        string param = string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.USER_DATA_STORE_PARAM),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SUB_PROJECT_NAME), user_id, uuid, version, save_data);
        return string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.USER_DATA_STORE_URL),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SERVER_PROTOCOL),
            confDNSString,
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.PROJECT_NAME)) + param;
    }

    public string GetDataReStoreUrl(string uuid, string relation_code, string password)
    {
        // Fills {0} to {3} with the sub-project name, uuid, relation_code and password.
        string param = string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.USER_DATA_RESTORE_PARAM), masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SUB_PROJECT_NAME), uuid, relation_code, password);
        return string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.USER_DATA_RESTORE_URL),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SERVER_PROTOCOL),
            confDNSString,
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.PROJECT_NAME)) + param;
    }

    public string GetCustomerSupportUrl(string user_id)
    {
        string base_url = string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.CUSTOMER_SUPPORT_URL),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SERVER_PROTOCOL),
            "https://support.example",
            "sp/inquiry/game/form.php") + "?game_id=" + "YOUR_GAME_ID"
            + (user_id != string.Empty ? "&entry_id=" + WWW.EscapeURL(user_id) : string.Empty)
            + "&entry_model=" + WWW.EscapeURL(SystemInfo.deviceModel)
            + "&entry_os=" + WWW.EscapeURL(SystemInfo.operatingSystem)
            + "&entry_appli=" + WWW.EscapeURL(BundleVersion.version);
        Debug.Log(string.Format("{0} :p[{1}::{2}]{3}",
            DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name,
            base_url));
        return base_url;
    }

    public string GetUserAgreementUrl()
    {
        // Only the project name is inserted, and no protocol or host setting is applied here.
        return string.Format(masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.USER_AGREEMENT_URL),
            masterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.PROJECT_NAME));
    }

}
