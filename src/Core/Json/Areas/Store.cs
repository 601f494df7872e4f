/*
 * Wraps the store section of the configuration and answers store lookups against one resolved
 * device configuration. At construction the Store finds the devicesConfig entry matching
 * GetDeviceId, case-insensitively, and combines it with commonConfig into appliedDeviceConfig.
 * ApplyConfig does that combining by falling back field by field, and AddConfig builds a union of
 * two configs. Most lookups (payments, pop-ups, virtual payments, unitary costs, conversion
 * factor) take an optional deviceConfig that replaces appliedDeviceConfig for that call only.
 * Header getters and setters and GetConversionData go straight to the shared StoreDataJson.
 * Results are mostly references into the configuration rather than copies, so any change made
 * through them also changes the shared data.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Core.Json;


namespace Core.Json.Areas
{
    public class Store
    {
        /// <summary>
        /// Platform identifiers that can be matched against the deviceId of devicesConfig entries;
        /// GetDeviceId in this class returns only the Android one.
        /// </summary>
        private const string CONFIG_ANDROID = "Android";
        private const string CONFIG_IOS = "Ios";
        private const string CONFIG_IPAD = "Ipad";
        private const string CONFIG_IPHONE = "Iphone";
        private const string CONFIG_AMAZON = "Amazon";

        /// <summary>
        /// Prefix that GenerateSandboxPaymentsConfig puts in front of payment ids, so an id "coins"
        /// becomes "test.coins" in both the payment list and the pop-ups that refer to it.
        /// </summary>
        private const string SANDBOX_PAYMENTS_PREFIX = "test.";
        
        /// <summary>
        /// The store data from config.
        /// </summary>
        private StoreDataJson storeData;

        /// <summary>
        /// The device config applied.
        /// </summary>
        private StoreDeviceConfig appliedDeviceConfig;

        /// <summary>
        /// Flag for override current applied device configuration.
        /// </summary>
        private bool wasDeviceConfigOverrided = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="Store"/> class.
        /// </summary>
        /// <param name="storeData">Store data.</param>
        public Store(StoreDataJson storeData)
        {
            // Must be assigned before GenerateDeviceConfig runs, because that method and
            // GetDeviceConfig read commonConfig and devicesConfig through StoreConfig, which
            // returns this field.
            this.storeData = storeData;

            // The effective config is resolved once here, and no other method in this class
            // reassigns appliedDeviceConfig. UpdateVirtualConversionPaymentConfig and
            // GenerateSandboxPaymentsConfig can still change the objects inside its arrays in
            // place.
            appliedDeviceConfig = GenerateDeviceConfig(GetDeviceId());
        }

        /// <summary>
        /// Gets the store configuration.
        /// </summary>
        /// <returns>The store config.</returns>
        public StoreDataJson StoreConfig
        {
            // Returns the same StoreDataJson object passed to the constructor, so changes made
            // through it or through the header setters are seen by every other holder of that
            // object.
            get { return storeData; }
        }

        /// <summary>
        /// Gets the device configuration.
        /// </summary>
        /// <value>The device config.</value>
        public StoreDeviceConfig DeviceConfig
        {
            // Can be null when the configuration has neither a matching device entry nor a
            // commonConfig. Many lookups check for that and return null, false or -1 instead.
            get { return appliedDeviceConfig; }
        }

        /// <summary>
        /// Returns the device ID for the currently active platform
        /// </summary>
        /// <returns>The currently active platform device id.</returns>
        public string GetDeviceId()
        {
            // A fixed value, so the device lookup always targets the entry whose deviceId equals
            // "Android" once both are upper-cased.
            string deviceId = CONFIG_ANDROID;
            return deviceId;
        }

        /// <summary>
        /// Generates the device config checking for the common configuration.
        /// </summary>
        /// <returns>The device config.</returns>
        /// <param name="deviceId">Device id.</param>
        private StoreDeviceConfig GenerateDeviceConfig(string deviceId)
        {
            // GetDeviceConfig returns commonConfig for an empty id, the first matching
            // devicesConfig entry, or null when nothing matches.
            StoreDeviceConfig deviceConfig = GetDeviceConfig(deviceId);

            // Four cases follow. With neither config the result is null. With only a device entry,
            // that entry is used unmerged. With only commonConfig, that object is used. With both,
            // they are merged by ApplyConfig.
            if (StoreConfig.commonConfig == null)
            {
                if (deviceConfig != null)
                {
                    // The device entry is returned as the same object, so its unset fields stay
                    // unset; no merge happens without a commonConfig to fall back on.
                    Debug.LogWarning("[Store] Empty common config, apply device config.");
                    return deviceConfig;
                }
                else
                {
                    Debug.LogWarning("[Store] Wrong configuration. Empty device config.");
                    return null;
                }
            }

            if (deviceConfig == null)
            {
                // This is the commonConfig instance itself, not a copy, so later in-place edits to
                // the applied config also change storeData.commonConfig.
                return StoreConfig.commonConfig;
            }
            else
            {
                // ApplyConfig returns a new object, so from here on appliedDeviceConfig is not the
                // same reference as the device entry, although its arrays may be.
                return ApplyConfig(deviceConfig);
            }
        }

        /// <summary>
        /// Applies the store device configuration from param with the common config from static file.
        /// </summary>
        /// <returns> New config generated </returns>
        /// <param name="currentDeviceConfig"> The currentDeviceConfig that we want to apply with commonConfig from config </param>
        public StoreDeviceConfig ApplyConfig(StoreDeviceConfig currentDeviceConfig)
        {
            // Every field of the new config takes the device value when that value counts as set,
            // and the commonConfig value otherwise. Arrays are assigned by reference, so the
            // result shares arrays and elements with its sources. StoreConfig.commonConfig must be
            // non-null: GenerateDeviceConfig checks this first, but a public caller has to make
            // sure of it.
            StoreDeviceConfig newDeviceConfig = new StoreDeviceConfig();

            // A null or empty device id counts as unset and is replaced by the common id.
            newDeviceConfig.deviceId = string.IsNullOrEmpty(currentDeviceConfig.deviceId) ? StoreConfig.commonConfig.deviceId : currentDeviceConfig.deviceId;
            // Each array counts as unset when it is null or has length 0. An empty device array
            // therefore cannot hide a non-empty common array; the common entries are used instead.
            newDeviceConfig.appStorePaymentsConfig = (currentDeviceConfig.appStorePaymentsConfig != null && currentDeviceConfig.appStorePaymentsConfig.Length > 0) ? currentDeviceConfig.appStorePaymentsConfig : StoreConfig.commonConfig.appStorePaymentsConfig;
            // A negative factor marks the value as unset. A device factor of -1 with a common
            // factor of 0.5 yields 0.5, while a device factor of 0 stays 0.
            newDeviceConfig.softToHardCurrencyConversionFactor = (currentDeviceConfig.softToHardCurrencyConversionFactor >= 0) ? currentDeviceConfig.softToHardCurrencyConversionFactor : StoreConfig.commonConfig.softToHardCurrencyConversionFactor;
            newDeviceConfig.virtualPaymentsConfig = (currentDeviceConfig.virtualPaymentsConfig != null && currentDeviceConfig.virtualPaymentsConfig.Length > 0) ? currentDeviceConfig.virtualPaymentsConfig : StoreConfig.commonConfig.virtualPaymentsConfig;
            newDeviceConfig.virtualItemUnitaryCostConfig = (currentDeviceConfig.virtualItemUnitaryCostConfig != null && currentDeviceConfig.virtualItemUnitaryCostConfig.Length > 0) ? currentDeviceConfig.virtualItemUnitaryCostConfig : StoreConfig.commonConfig.virtualItemUnitaryCostConfig;
            newDeviceConfig.appStorePopUpsConfig = (currentDeviceConfig.appStorePopUpsConfig != null && currentDeviceConfig.appStorePopUpsConfig.Length > 0) ? currentDeviceConfig.appStorePopUpsConfig : StoreConfig.commonConfig.appStorePopUpsConfig;
            newDeviceConfig.virtualPopUpsConfig = (currentDeviceConfig.virtualPopUpsConfig != null && currentDeviceConfig.virtualPopUpsConfig.Length > 0) ? currentDeviceConfig.virtualPopUpsConfig : StoreConfig.commonConfig.virtualPopUpsConfig;

            return newDeviceConfig;
        }

        /// <summary>
        /// Adds the config with the current device config.
        /// </summary>
        /// <returns>The new device config.</returns>
        public StoreDeviceConfig AddConfig(StoreDeviceConfig customDeviceConfig)
        {
            // Merges the given config into the currently applied one. The result is not stored, so
            // appliedDeviceConfig is unchanged, and the caller must pass the result as a
            // deviceConfig argument for it to take effect.
            return AddConfig(DeviceConfig, customDeviceConfig);
        }

        /// <summary>
        /// Adds the config.
        /// </summary>
        /// <returns>The config.</returns>
        /// <param name="customDeviceConfig1">Base device config.</param>
        /// <param name="customDeviceConfig2">Device config to add.</param>
        public StoreDeviceConfig AddConfig(StoreDeviceConfig customDeviceConfig1, StoreDeviceConfig customDeviceConfig2)
        {
            // Each of the five arrays becomes a union: the first config's elements in their order,
            // then each element of the second that List.Contains does not already find. For
            // example, [A, B] with [B, C] gives [A, B, C]. If either side's array is null, the
            // first config's array is taken as it is. deviceId and
            // softToHardCurrencyConversionFactor are not assigned here.
            StoreDeviceConfig newDeviceConfig = new StoreDeviceConfig();

            List<AppStorePaymentConfig> appStorePaymentsConfig;
            if (customDeviceConfig1.appStorePaymentsConfig != null && customDeviceConfig2.appStorePaymentsConfig != null)
            {
                appStorePaymentsConfig = new List<AppStorePaymentConfig>();
                // The elements are copied into a new list, so the first config's array itself is
                // never modified by the additions.
                appStorePaymentsConfig.AddRange(customDeviceConfig1.appStorePaymentsConfig);

                AppStorePaymentConfig newAppStorePaymetsConfig;
                for (int i = 0; i < customDeviceConfig2.appStorePaymentsConfig.Length; i++)
                {
                    newAppStorePaymetsConfig = customDeviceConfig2.appStorePaymentsConfig[i];
                    // Contains compares with the element type's Equals. Unless that type overrides
                    // Equals, this is reference identity, so two distinct objects holding the same
                    // values are both kept.
                    if (!appStorePaymentsConfig.Contains(newAppStorePaymetsConfig))
                    {
                        appStorePaymentsConfig.Add(newAppStorePaymetsConfig);
                    }
                }

                // ToArray produces a new array, but its elements are the same objects held by both
                // source configs.
                newDeviceConfig.appStorePaymentsConfig = appStorePaymentsConfig.ToArray();
            }
            else
            {
                // Reuses the first config's array reference, which may be null; an array present
                // only in the second config does not reach the result in this branch.
                newDeviceConfig.appStorePaymentsConfig = customDeviceConfig1.appStorePaymentsConfig;
            }

            // Virtual payments are merged with the same union rule and the same null fallback as
            // the app store payments above.
            List<VirtualPaymentConfig> virtualPaymentsConfig;
            if (customDeviceConfig1.virtualPaymentsConfig != null && customDeviceConfig2.virtualPaymentsConfig != null)
            {
                virtualPaymentsConfig = new List<VirtualPaymentConfig>();
                virtualPaymentsConfig.AddRange(customDeviceConfig1.virtualPaymentsConfig);

                VirtualPaymentConfig newVirtualPaymentConfig;
                for (int i = 0; i < customDeviceConfig2.virtualPaymentsConfig.Length; i++)
                {
                    newVirtualPaymentConfig = customDeviceConfig2.virtualPaymentsConfig[i];
                    if (!virtualPaymentsConfig.Contains(newVirtualPaymentConfig))
                    {
                        virtualPaymentsConfig.Add(newVirtualPaymentConfig);
                    }
                }

                newDeviceConfig.virtualPaymentsConfig = virtualPaymentsConfig.ToArray();
            }
            else
            {
                newDeviceConfig.virtualPaymentsConfig = customDeviceConfig1.virtualPaymentsConfig;
            }

            // Unitary costs use the same rule: the second config's costs are appended only if
            // Contains does not already find them, so two entries for one virtualItemId can both
            // remain. GetUnitaryCost then returns the first of them.
            List<VirtualItemUnitaryCost> virtualItemUnitaryCostConfig;
            if (customDeviceConfig1.virtualItemUnitaryCostConfig != null && customDeviceConfig2.virtualItemUnitaryCostConfig != null)
            {
                virtualItemUnitaryCostConfig = new List<VirtualItemUnitaryCost>();
                virtualItemUnitaryCostConfig.AddRange(customDeviceConfig1.virtualItemUnitaryCostConfig);

                VirtualItemUnitaryCost newVirtualItemUnitaryCost;
                for (int i = 0; i < customDeviceConfig2.virtualItemUnitaryCostConfig.Length; i++)
                {
                    newVirtualItemUnitaryCost = customDeviceConfig2.virtualItemUnitaryCostConfig[i];
                    if (!virtualItemUnitaryCostConfig.Contains(newVirtualItemUnitaryCost))
                    {
                        virtualItemUnitaryCostConfig.Add(newVirtualItemUnitaryCost);
                    }
                }

                newDeviceConfig.virtualItemUnitaryCostConfig = virtualItemUnitaryCostConfig.ToArray();
            }
            else
            {
                newDeviceConfig.virtualItemUnitaryCostConfig = customDeviceConfig1.virtualItemUnitaryCostConfig;
            }

            // App store pop-ups and virtual pop-ups share the PaymentPopUpConfig type but are
            // merged as separate arrays, so a pop-up never moves from one list to the other.
            List<PaymentPopUpConfig> appStorePopUpsConfig;
            if (customDeviceConfig1.appStorePopUpsConfig != null && customDeviceConfig2.appStorePopUpsConfig != null)
            {
                appStorePopUpsConfig = new List<PaymentPopUpConfig>();
                appStorePopUpsConfig.AddRange(customDeviceConfig1.appStorePopUpsConfig);

                PaymentPopUpConfig newAppStorePopUpConfig;
                for (int i = 0; i < customDeviceConfig2.appStorePopUpsConfig.Length; i++)
                {
                    newAppStorePopUpConfig = customDeviceConfig2.appStorePopUpsConfig[i];
                    if (!appStorePopUpsConfig.Contains(newAppStorePopUpConfig))
                    {
                        appStorePopUpsConfig.Add(newAppStorePopUpConfig);
                    }
                }

                newDeviceConfig.appStorePopUpsConfig = appStorePopUpsConfig.ToArray();
            }
            else
            {
                newDeviceConfig.appStorePopUpsConfig = customDeviceConfig1.appStorePopUpsConfig;
            }

            List<PaymentPopUpConfig> virtualPopUpsConfig;
            if (customDeviceConfig1.virtualPopUpsConfig != null && customDeviceConfig2.virtualPopUpsConfig != null)
            {
                virtualPopUpsConfig = new List<PaymentPopUpConfig>();
                virtualPopUpsConfig.AddRange(customDeviceConfig1.virtualPopUpsConfig);

                PaymentPopUpConfig newVirtualPopUpConfig;
                for (int i = 0; i < customDeviceConfig2.virtualPopUpsConfig.Length; i++)
                {
                    newVirtualPopUpConfig = customDeviceConfig2.virtualPopUpsConfig[i];
                    if (!virtualPopUpsConfig.Contains(newVirtualPopUpConfig))
                    {
                        virtualPopUpsConfig.Add(newVirtualPopUpConfig);
                    }
                }

                newDeviceConfig.virtualPopUpsConfig = virtualPopUpsConfig.ToArray();
            }
            else
            {
                newDeviceConfig.virtualPopUpsConfig = customDeviceConfig1.virtualPopUpsConfig;
            }

            return newDeviceConfig;
        }

        /// <summary>
        /// Gets the device configuration.
        /// </summary>
        /// <returns>The device configuration.</returns>
        /// <param name="deviceId">Device id.</param>
        private StoreDeviceConfig GetDeviceConfig(string deviceId)
        {
            // An empty id yields commonConfig rather than null. The caller would then treat
            // commonConfig as though it were a device-specific entry.
            if (string.IsNullOrEmpty(deviceId))
            {
                return StoreConfig.commonConfig;
            }

            // Both sides are upper-cased before comparing, so "android", "Android" and "ANDROID"
            // all match the same entry. ToUpper without arguments uses the current culture.
            string toUpperDeviceId = deviceId.ToUpper();
            StoreDeviceConfig deviceConfig = null;

            // When devicesConfig is null, the method returns null, which GenerateDeviceConfig
            // treats as "no device entry".
            if (StoreConfig.devicesConfig != null)
            {
                string tempDeviceId;

                for (int i = 0; i < StoreConfig.devicesConfig.Length; i++)
                {
                    tempDeviceId = StoreConfig.devicesConfig[i].deviceId;

                    // Entries with no deviceId are skipped, so they can never be selected, even
                    // when the requested id is also blank.
                    if(string.IsNullOrEmpty(tempDeviceId))
                    {
                        continue;
                    }

                    // The first matching entry wins and the loop stops, so later entries with the
                    // same id, in any letter case, are never used.
                    if (tempDeviceId.ToUpper() == toUpperDeviceId)
                    {
                        deviceConfig = StoreConfig.devicesConfig[i];
                        break;
                    }
                }
            }

            return deviceConfig;
        }

        /// <summary>
        /// Generates a sandbox payments.
        /// Each payment config ID will be added a SANDBOX_PAYMENTS_PREFIX.
        /// </summary>
        private void GenerateSandboxPaymentsConfig()
        {
            // Rewrites ids in place inside the applied config's arrays. Those arrays can be the
            // same ones held in storeData (ApplyConfig copies references), so the prefixed ids
            // also appear there.
            if(appliedDeviceConfig == null)
            {
                return;
            }

            AppStorePaymentConfig[] appStorePaymentsConfig = appliedDeviceConfig.appStorePaymentsConfig;
            PaymentPopUpConfig[] appStorePopUpsConfig = appliedDeviceConfig.appStorePopUpsConfig;

            // Both arrays are required. If either is null, nothing is rewritten, so payment ids
            // and the pop-up references to them are never left half-prefixed.
            if(appStorePaymentsConfig == null || appStorePopUpsConfig == null)
            {
                return;
            }

            AppStorePaymentConfig payment;
            for (int i = 0; i < appStorePaymentsConfig.Length; i++)
            {
                payment = appStorePaymentsConfig[i];
                if(payment == null || string.IsNullOrEmpty(payment.appStorePaymentId))
                {
                    continue;
                }

                // Changes the payment object itself, so every config sharing that element sees the
                // new id.
                payment.appStorePaymentId = SANDBOX_PAYMENTS_PREFIX + payment.appStorePaymentId;
            }

            PaymentPopUpConfig popup;
            string[] paymentIds;
            string paymentId;

            for (int i = 0; i < appStorePopUpsConfig.Length; i++)
            {
                popup = appStorePopUpsConfig[i];
                if(popup == null)
                {
                    continue;
                }

                // Pop-ups refer to payments by id, so their id lists are prefixed as well. A
                // pop-up listing "x" still resolves to the payment now named "test.x".
                paymentIds = popup.paymentIds;
                if(paymentIds == null)
                {
                    continue;
                }

                for (int j = 0; j < paymentIds.Length; j++)
                {
                    paymentId = paymentIds[j];
                    if(string.IsNullOrEmpty(paymentId))
                    {
                        continue;
                    }

                    // Writes back into the same array the pop-up holds, rather than building a new
                    // one, so the pop-up object picks up the change without being reassigned.
                    paymentIds[j] = SANDBOX_PAYMENTS_PREFIX + paymentId;
                }
            }
        }

        /// <summary>
        /// Gets a header values for store.
        /// </summary>
        /// <returns>The header values.</returns>
        public string GetHeaderStore()
        {
            // Both header values are kept on the shared StoreDataJson, not on any device config,
            // so they do not depend on which device entry was applied.
            return storeData.headerStore;
        }

        /// <summary>
        /// Gets a header values only for bundleIdentifier.
        /// </summary>
        /// <returns>The bundle identifier.</returns>
        public string GetBundleHeaderStore()
        {
            return storeData.bundleHeaderStore;
        }

        /// <summary>
        /// Sets the store header.
        /// </summary>
        /// <param name="headerStore">Header store.</param>
        public void SetHeaderStore(string headerStore)
        {
            // Overwrites the value on the shared StoreDataJson; any other holder of that object
            // sees the new header at once.
            storeData.headerStore = headerStore;
        }

        /// <summary>
        /// Sets the store header only for bundleIdentifier.
        /// </summary>
        /// <param name="bundleHeaderStore">Bundle identifier store.</param>
        public void SetBundleHeaderStore(string bundleHeaderStore)
        {
            storeData.bundleHeaderStore = bundleHeaderStore;
        }

        /// <summary>
        /// Gets the app payments from appStorePaymentsConfig from popup id.
        /// </summary>
        /// <returns>The popup payment config.</returns>
        /// <param name="popupId">Popup identifier.</param>
        public List<AppStorePaymentConfig> GetAppPaymentsConfigFromPopUp(string popupId, StoreDeviceConfig deviceConfig = null)
        {
            // Returns null for an empty id, an unknown pop-up, or a pop-up with no paymentIds.
            // Otherwise it returns a list, which is empty when none of the pop-up's ids resolve.
            if(string.IsNullOrEmpty(popupId))
            {
                return null;
            }

            PaymentPopUpConfig paymentPopUpConfig;
            // A non-null deviceConfig replaces appliedDeviceConfig for both the pop-up lookup and
            // each payment lookup. The search covers appStorePopUpsConfig only, not
            // virtualPopUpsConfig.
            if (deviceConfig != null)
            {
                paymentPopUpConfig = GetPaymentPopUpConfig(popupId, deviceConfig);
            }
            else
            {
                paymentPopUpConfig = GetPaymentPopUpConfig(popupId, appliedDeviceConfig);
            }
            
            if(paymentPopUpConfig == null)
            {
                return null;
            }

            List<AppStorePaymentConfig> appPayments = new List<AppStorePaymentConfig> ();

            string[] paymentsIds = paymentPopUpConfig.paymentIds;

            if (paymentsIds == null)
            {
                return null;
            }
            AppStorePaymentConfig paymentConfig;
            for (int i = 0; i < paymentsIds.Length; i++)
            {
                string paymentId = paymentsIds[i];

                // Ids that do not resolve are skipped, and the output keeps the pop-up's order.
                // For example, ids [a, unknown, b] give [payment a, payment b], and an id listed
                // twice gives its payment twice.
                paymentConfig = null;
                if (deviceConfig != null)
                {
                    paymentConfig = GetPaymentConfig(paymentId, deviceConfig);
                }
                else
                {
                    paymentConfig = GetPaymentConfig(paymentId, appliedDeviceConfig);
                }

                if(paymentConfig != null)
                {
                    appPayments.Add(paymentConfig);
                }
            }

            return appPayments;
        }

        /// <summary>
        /// Gets the app payment config from appPaymentId.
        /// </summary>
        /// <returns>The app payment config.</returns>
        /// <param name="appStorePaymentId">App store payment identifier.</param>
        public AppStorePaymentConfig GetAppPaymentConfig(string appStorePaymentId, StoreDeviceConfig deviceConfig = null)
        {
            // Returns null when there is no config to search or the id is empty.
            if((appliedDeviceConfig == null && deviceConfig == null) || string.IsNullOrEmpty(appStorePaymentId) )
            {
                return null;
            }

            StoreDeviceConfig temporalDeviceConfig;

            if (deviceConfig != null)
            {
                temporalDeviceConfig = deviceConfig;
            }
            else
            {
                temporalDeviceConfig = appliedDeviceConfig;
            }

            // Exact, case-sensitive comparison; the first matching entry is returned, or null when
            // none matches.
            for (int i = 0; i < temporalDeviceConfig.appStorePaymentsConfig.Length; i++)
            {
                if (temporalDeviceConfig.appStorePaymentsConfig[i].appStorePaymentId == appStorePaymentId)
                {
                    return temporalDeviceConfig.appStorePaymentsConfig[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets all app store payment identifiers.
        /// </summary>
        /// <returns>The all app store payment identifiers.</returns>
        public List<string> GetAllAppStorePaymentIds(StoreDeviceConfig deviceConfig = null)
        {
            // The first block only checks that the chosen config and its payments array exist. It
            // returns null when they do not, before any list is built.
            if (deviceConfig != null)
            {
                if(deviceConfig.appStorePaymentsConfig == null)
                {
                    return null;
                }
            }
            else if (appliedDeviceConfig != null)
            {
                if (appliedDeviceConfig.appStorePaymentsConfig == null)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            StoreDeviceConfig temporalDeviceConfig;

            if (deviceConfig != null)
            {
                temporalDeviceConfig = deviceConfig;
            }
            else
            {
                temporalDeviceConfig = appliedDeviceConfig;
            }

            List<string> allAppStorePaymentIds = new List<string>();
            AppStorePaymentConfig appStorePaymentConfig;
            string appStorePaymentId;
            
            // Collects ids in array order, skips null entries and empty ids, and keeps duplicates.
            // The result can be an empty list, which callers should tell apart from the null
            // returned above.
            for(int i = 0; i < temporalDeviceConfig.appStorePaymentsConfig.Length; ++i)
            {
                appStorePaymentConfig = temporalDeviceConfig.appStorePaymentsConfig[i];
                if(appStorePaymentConfig == null)
                {
                    continue;
                }

                appStorePaymentId = appStorePaymentConfig.appStorePaymentId;
                if(string.IsNullOrEmpty(appStorePaymentId))
                {
                    continue;
                }

                allAppStorePaymentIds.Add(appStorePaymentId);
            }

            return allAppStorePaymentIds;
        }   
        
        /// <summary>
        /// Gets the virtual payment items from store payment configurations.
        /// </summary>
        /// <returns>The store payment configuration.</returns>
        /// <param name="paymentId">Payment identifier.</param>
        public List<VirtualPaymentItemConfig> GetVirtualPaymentItemsFromStorePayment(string paymentId, StoreDeviceConfig deviceConfig = null)
        {
            // Finds the payment by exact id in the chosen config's appStorePaymentsConfig, then
            // returns the virtual items that payment grants.
            if(string.IsNullOrEmpty(paymentId))
            {
                return null;
            }

            AppStorePaymentConfig paymentCongig = null;
            if (deviceConfig != null)
            {
                paymentCongig = GetPaymentConfig(paymentId, deviceConfig);
            }
            else
            {
                paymentCongig = GetPaymentConfig(paymentId, appliedDeviceConfig);
            }

            if(paymentCongig == null)
            {
                return null;
            }

            // The items are copied into a new list, so adding to or removing from the result
            // leaves the payment's own collection as it was. The item objects themselves are
            // shared.
            List<VirtualPaymentItemConfig> virtualPayments = new List<VirtualPaymentItemConfig> (paymentCongig.virtualPayments);

            return virtualPayments;
        }

        /// <summary>
        /// Gets the virtual payments config from virtual popup id.
        /// </summary>
        /// <returns>The virtual popup config.</returns>
        /// <param name="popupId">Popup identifier.</param>
        public List<VirtualPaymentConfig> GetVirtualPaymentsConfigFromPopUp(string popupId, StoreDeviceConfig deviceConfig = null)
        {
            // Works like GetAppPaymentsConfigFromPopUp but searches virtualPopUpsConfig and
            // resolves ids against virtualPaymentsConfig. It returns null on an empty id, an
            // unknown pop-up or null paymentIds.
            if(string.IsNullOrEmpty(popupId))
            {
                return null;
            }

            PaymentPopUpConfig PaymentPopUpConfig = null;
            if (deviceConfig != null)
            {
                PaymentPopUpConfig = GetVirtualPaymentPopUpConfig(popupId, deviceConfig);
            }
            else
            {
                PaymentPopUpConfig = GetVirtualPaymentPopUpConfig(popupId, appliedDeviceConfig);
            }

            if(PaymentPopUpConfig == null)
            {
                return null;
            }

            List<VirtualPaymentConfig> virtualPayments = new List<VirtualPaymentConfig> ();

            string[] paymentsIds = PaymentPopUpConfig.paymentIds;

            if(paymentsIds == null)
            {
                return null;
            }

            VirtualPaymentConfig virtualPaymentConfig;
            for (int i = 0; i < paymentsIds.Length; i++)
            {
                string paymentId = paymentsIds[i];

                // Each listed id is looked up in order; unresolved ids are dropped, and duplicates
                // are kept.
                if(deviceConfig != null)
                {
                    virtualPaymentConfig = GetVirtualPaymentConfig(paymentId, deviceConfig);
                }
                else
                {
                    virtualPaymentConfig = GetVirtualPaymentConfig(paymentId, appliedDeviceConfig);
                }

                if(virtualPaymentConfig != null)
                {
                    virtualPayments.Add(virtualPaymentConfig);
                }
            }

            return virtualPayments;
        }

        /// <summary>
        /// Gets the virtual popup config from popup id.
        /// </summary>
        /// <returns>The virtual popup config.</returns>
        /// <param name="popupId">Popup identifier.</param>
        public PaymentPopUpConfig GetVirtualPaymentPopUpConfig(string popupId, StoreDeviceConfig deviceConfig = null)
        {
            // Searches virtualPopUpsConfig. GetPaymentPopUpConfig(string, StoreDeviceConfig)
            // searches appStorePopUpsConfig, so the same popup id can name different pop-ups in
            // the two lists.
            if((appliedDeviceConfig == null && deviceConfig == null) || string.IsNullOrEmpty(popupId))
            {
                return null;
            }

            if (deviceConfig != null)
            {
                return GetPaymentPopUpConfig(deviceConfig.virtualPopUpsConfig, popupId);
            }
            
            return GetPaymentPopUpConfig(appliedDeviceConfig.virtualPopUpsConfig, popupId);
        }

        /// <summary>
        /// Gets the virtual payment config from virtualPaymentId.
        /// </summary>
        /// <returns>The virtual payment config.</returns>
        /// <param name="virtualPaymentId">Virtual payment identifier.</param>
        public VirtualPaymentConfig GetVirtualPaymentConfig(string virtualPaymentId, StoreDeviceConfig deviceConfig = null)
        {
            // Returns the first non-null entry whose virtualPaymentId equals the given id exactly,
            // or null when none matches.
            if((appliedDeviceConfig == null && deviceConfig == null) || string.IsNullOrEmpty(virtualPaymentId) )
            {
                return null;
            }

            StoreDeviceConfig temporalDeviceConfig;

            if(deviceConfig != null)
            {
                temporalDeviceConfig = deviceConfig;
            }
            else
            {
                temporalDeviceConfig = appliedDeviceConfig;
            }

            VirtualPaymentConfig virtualPaymentConfig;

            for (int i = 0; i < temporalDeviceConfig.virtualPaymentsConfig.Length; i++)
            {
                virtualPaymentConfig = temporalDeviceConfig.virtualPaymentsConfig[i];
                if(virtualPaymentConfig == null)
                {
                    continue;
                }

                if (virtualPaymentConfig.virtualPaymentId == virtualPaymentId)
                {
                    return virtualPaymentConfig;
                }
            }

            return null;
        }

        /// <summary>
        /// Changes the package cost of a virtual payment.
        /// </summary>
        /// <param name="virtualPaymentId">Virtual payment identifier.</param>
        /// <param name="cost">Cost.</param>
        public void UpdateVirtualConversionPaymentConfig(string virtualPaymentId, int cost, StoreDeviceConfig deviceConfig = null)
        {
            // Returns nothing when there is no config or no id. An unknown id changes nothing.
            if((appliedDeviceConfig == null && deviceConfig == null) || string.IsNullOrEmpty(virtualPaymentId) )
            {
                return;
            }

            StoreDeviceConfig temporalDeviceConfig;

            if(deviceConfig != null)
            {
                temporalDeviceConfig = deviceConfig;
            }
            else
            {
                temporalDeviceConfig = appliedDeviceConfig;
            }

            VirtualPaymentConfig virtualPaymentConfig;

            // Unlike GetVirtualPaymentConfig, the loop does not stop at the first match, so every
            // entry with this id gets the new cost. The change is made in place and is seen
            // through every reference to those entries, including storeData arrays that the
            // applied config shares.
            for (int i = 0; i < temporalDeviceConfig.virtualPaymentsConfig.Length; i++)
            {
                virtualPaymentConfig = temporalDeviceConfig.virtualPaymentsConfig[i];
                if(virtualPaymentConfig == null)
                {
                    continue;
                }

                if (virtualPaymentConfig.virtualPaymentId == virtualPaymentId)
                {
                    virtualPaymentConfig.packageCost = cost;
                }
            }
        }

        /**
         * Check if the appPaymentId bundle is free returns true if it is and false if it is an in-app-purchase
         */
        public bool IsFree(string appStorePaymentId, StoreDeviceConfig deviceConfig = null)
        {
            // Any failure (no config, empty id or unknown id) returns false, so false means either
            // "paid" or "not found".
            if((appliedDeviceConfig == null && deviceConfig == null) || string.IsNullOrEmpty(appStorePaymentId) )
            {
                return false;
            }

            StoreDeviceConfig temporalDeviceConfig;

            if(deviceConfig != null)
            {
                temporalDeviceConfig = deviceConfig;
            }
            else
            {
                temporalDeviceConfig = appliedDeviceConfig;
            }
            
            // Only the first entry whose id matches exactly decides the answer; its isFree flag is
            // returned.
            for (int i = 0; i < temporalDeviceConfig.appStorePaymentsConfig.Length; ++i)
            {
                if(temporalDeviceConfig.appStorePaymentsConfig[i].appStorePaymentId == appStorePaymentId)
                {
                    if (temporalDeviceConfig.appStorePaymentsConfig[i].isFree)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the payments popup configuration.
        /// </summary>
        /// <returns>The payment popup config.</returns>
        /// <param name="popupId">Popup identifier.</param>
        private PaymentPopUpConfig GetPaymentPopUpConfig(string popupId, StoreDeviceConfig deviceConfig)
        {
            // Private overload that fixes the search to appStorePopUpsConfig before handing off to
            // the array-level search below.
            if(deviceConfig == null || string.IsNullOrEmpty(popupId))
            {
                return null;
            }

            return GetPaymentPopUpConfig(deviceConfig.appStorePopUpsConfig, popupId);
        }

        /// <summary>
        /// Gets the payment config from paymentId.
        /// </summary>
        /// <returns>The payment config.</returns>
        /// <param name="paymentId">App store payment identifier.</param>
        private AppStorePaymentConfig GetPaymentConfig(string paymentId, StoreDeviceConfig deviceConfig)
        {
            // Scans appStorePaymentsConfig for an exact id match, skipping null entries, and
            // returns the first hit or null. The pop-up and virtual-item lookups above all rely on
            // it.
            if(deviceConfig == null || string.IsNullOrEmpty(paymentId))
            {
                return null;
            }

            AppStorePaymentConfig appStorePayment;

            for (int i = 0; i < deviceConfig.appStorePaymentsConfig.Length; i++)
            {
                appStorePayment = deviceConfig.appStorePaymentsConfig[i];
                if(appStorePayment == null)
                {
                    continue;
                }

                if (appStorePayment.appStorePaymentId == paymentId)
                {
                    return appStorePayment;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the payments popup configuration.
        /// </summary>
        /// <returns>The payment popup config.</returns>
        /// <param name="popupId">Popup identifier.</param>
        private PaymentPopUpConfig GetPaymentPopUpConfig(PaymentPopUpConfig[] popUpsConfig, string popupId)
        {
            // Linear search shared by both pop-up kinds. It returns null for an empty id or a null
            // array, skips null entries, and returns the first popUpId that matches exactly.
            if(string.IsNullOrEmpty(popupId) || popUpsConfig == null)
            {
                return null;
            }

            PaymentPopUpConfig paymentPopUpChild;
            for(int i = 0; i < popUpsConfig.Length; ++i)
            {
                paymentPopUpChild = popUpsConfig[i];
                if(paymentPopUpChild == null)
                {
                    continue;
                }

                if (paymentPopUpChild.popUpId == popupId)
                {
                    return paymentPopUpChild;
                }
            }

            return null;
        }

        #region Virtual Payments Methods

        /// <summary>
        /// Gets the virtual pop up ids that start with the given root.
        /// </summary>
        /// <returns>The virtual pop up ids with root.</returns>
        /// <param name="root">Root.</param>
        public List<string> GetVirtualPopUpIdsWithRoot(string root)
        {
            // Always reads appliedDeviceConfig, with no deviceConfig override. An empty root
            // returns null rather than every pop-up id.
            if(string.IsNullOrEmpty(root))
            {
                return null;
            }

            List<string> virtualPopUpIds = new List<string>();

            string popUpId;
            PaymentPopUpConfig popUpConfig;

            for(int i = 0; i < appliedDeviceConfig.virtualPopUpsConfig.Length; i++)
            {
                popUpConfig = appliedDeviceConfig.virtualPopUpsConfig[i];
                if(popUpConfig == null)
                {
                    continue;
                }

                popUpId = popUpConfig.popUpId;
                if(string.IsNullOrEmpty(popUpId))
                {
                    continue;
                }
                
                // StartsWith with one string argument is case-sensitive and culture-aware. The
                // root "offer" matches "offer1" and "offer_big" but not "bigoffer" or "Offer1".
                if (popUpId.StartsWith(root))
                {
                    virtualPopUpIds.Add(popUpId);
                }
            }

            return virtualPopUpIds;
        }

        #endregion

        #region Unitary Costs Methods

        /// <summary>
        /// Gets the cost of the component.
        /// </summary>
        /// <returns>The component cost.</returns>
        /// <param name="virtualItemId">Virtual item identifier.</param>
        public int GetUnitaryCost(VirtualItemData.VirtualItemIds virtualItemId)
        {
            // -1 signals both a missing config and an item with no listed cost, so a cost actually
            // configured as -1 cannot be told apart from these.
            if(appliedDeviceConfig == null)
            {
                return -1;
            }

            // Entries are compared by the enum value, and the first matching entry's cost is
            // returned.
            for(int i = 0; i < appliedDeviceConfig.virtualItemUnitaryCostConfig.Length; i++)
            {
                if(appliedDeviceConfig.virtualItemUnitaryCostConfig[i].virtualItemId == virtualItemId)
                {
                    return appliedDeviceConfig.virtualItemUnitaryCostConfig[i].unitaryCost;
                }
            }

            return -1;
        }
        #endregion

        #region Conversion Methods

        /// <summary>
        /// Gets the soft to hard currency conversion factor.
        /// </summary>
        /// <returns>The soft to hard currency conversion factor.</returns>
        public float GetSoftToHardCurrencyConversionFactor()
        {
            // -1 is returned when no config was resolved. A negative factor can also come from the
            // config itself when both the device and common factors were negative, since
            // ApplyConfig then keeps the common value.
            if(appliedDeviceConfig == null)
            {
                return -1;
            }

            return appliedDeviceConfig.softToHardCurrencyConversionFactor;
        }

        /// <summary>
        /// Gets the conversion data.
        /// </summary>
        /// <returns>The conversion data.</returns>
        public ConversionDataJson GetConversionData()
        {
            // Read from the shared StoreDataJson rather than from the applied device config, so it
            // is the same whichever device entry was chosen.
            return storeData.conversionDataJson;
        }
        #endregion
    }
}
