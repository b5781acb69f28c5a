/*
 * Builds the ad request for ad loads, registering two test devices before building it.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;


public class AdUtils
{


    public static AdRequest buildAdRequest()
    {
        return new AdRequest.Builder()
        .AddTestDevice("TEST_DEVICE_ID_1")
        .AddTestDevice("TEST_DEVICE_ID_2")
        .Build();
    }
}
