// Stand-in for the SmartSense HSA service's native human-presence clients (SmartSenseRpcClient.dll for 025,
// HumanPresenceDetectionRpcClient.dll for 042's AIO client; device-side components not in the code base). It exports
// the HPD entry points 003 and 013 reach through 025 and 042 (042's differing Initialize/StartCallback as Aio*, which
// 042's dll.config maps) and keeps the device's settings in one record, the file "SmartSenseRpcClient.settings"
// beside itself: one "<Name> <number>" line per value (names below; a missing file or line is 0, so no sensor until
// Capacity is 1; Capability holds 025's FeatureCapabilityType bits, e.g. 0xfff, and Wake/Leave/PrivacyGuard/
// OthersCapability 042's capability flags). A set or reset writes the record and wakes every client waiting in its
// start-callback call, which then calls its callback. A raw request (JSON {"Command":..,"Payload":..}) is answered
// through its result callback with {"ErrorCode":..,"ErrorDesc":..,"Payload":..}, the payload a JSON object of string
// values: Get-HPDStatus from the record's Leave_TurnOffDisplay_ExternalMonitor, Approach_WeakDevice_ExternalMonitor
// and Approach_WeakDevice_BatterySaver, Get-ExtendCapabilities from the same names with "_Supported" (answered under
// the plain names); another command answers ErrorCode 404 and an empty payload.
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "../PathBeside.h"

enum { Capacity, SensorType, ApproachEnabled, ApproachDistance, ApproachDistanceAutoAdjust, PresenceLeaveEnabled,
       PresenceLeaveWaitTime, PresenceLeaveCameraAssist, PresenceLeaveDistance, PresenceLeaveDistanceAutoAdjust,
       LeaveAction, VideoAutoPauseResumeEnabled, PrivacyGuardEnabled, PrivacyGuardDistance, PrivacyGuardAction,
       FaceIdRegistered, EnabledYogaMode, Capability, WakeCapability, LeaveCapability, PrivacyGuardCapability,
       OthersCapability, Version, Leave_TurnOffDisplay_ExternalMonitor, Approach_WeakDevice_ExternalMonitor,
       Approach_WeakDevice_BatterySaver, Leave_TurnOffDisplay_ExternalMonitor_Supported,
       Approach_WeakDevice_ExternalMonitor_Supported, Approach_WeakDevice_BatterySaver_Supported, Count };
static const char *const Names[Count] = { "Capacity", "SensorType", "ApproachEnabled", "ApproachDistance",
    "ApproachDistanceAutoAdjust", "PresenceLeaveEnabled", "PresenceLeaveWaitTime", "PresenceLeaveCameraAssist",
    "PresenceLeaveDistance", "PresenceLeaveDistanceAutoAdjust", "LeaveAction", "VideoAutoPauseResumeEnabled",
    "PrivacyGuardEnabled", "PrivacyGuardDistance", "PrivacyGuardAction", "FaceIdRegistered", "EnabledYogaMode",
    "Capability", "WakeCapability", "LeaveCapability", "PrivacyGuardCapability", "OthersCapability", "Version",
    "Leave_TurnOffDisplay_ExternalMonitor", "Approach_WeakDevice_ExternalMonitor", "Approach_WeakDevice_BatterySaver",
    "Leave_TurnOffDisplay_ExternalMonitor_Supported", "Approach_WeakDevice_ExternalMonitor_Supported",
    "Approach_WeakDevice_BatterySaver_Supported" };

typedef void (*UpdateCallback)(void *setting);
struct Client { int stopped; UpdateCallback callback; };

static pthread_mutex_t Lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t Changed = PTHREAD_COND_INITIALIZER;
static unsigned long Changes;

static void Load(unsigned long long *values)
{
    char path[4096], name[64];
    unsigned long long value;
    memset(values, 0, Count * sizeof *values);
    PathBeside(path, sizeof path, "SmartSenseRpcClient.settings");
    FILE *record = fopen(path, "r");
    while (record && fscanf(record, "%63s %lli", name, (long long *)&value) == 2)
    {
        for (int i = 0; i < Count; i++)
        {
            if (strcmp(name, Names[i]) == 0)
            {
                values[i] = value;
            }
        }
    }
    if (record)
    {
        fclose(record);
    }
}

// Writes the record with values first..last set to value and wakes the waiting clients.
static int64_t Set(int first, int last, unsigned long long value)
{
    char path[4096];
    unsigned long long values[Count];
    pthread_mutex_lock(&Lock);
    Load(values);
    for (int i = first; i <= last; i++)
    {
        values[i] = value;
    }
    PathBeside(path, sizeof path, "SmartSenseRpcClient.settings");
    FILE *record = fopen(path, "w");
    for (int i = 0; record && i < Count; i++)
    {
        fprintf(record, "%s %llu\n", Names[i], values[i]);
    }
    if (record)
    {
        fclose(record);
    }
    Changes++;
    pthread_cond_broadcast(&Changed);
    pthread_mutex_unlock(&Lock);
    return record ? 0 : 5;
}

int64_t HPDRpcClientInitialize(struct Client **client, void *callee)
{
    *client = calloc(1, sizeof **client);
    return 0;
}

// Blocks until HPDRpcClientStopCallback, calling the callback after each set.
int64_t HPDRpcClientStartCallback(struct Client *client, UpdateCallback callback)
{
    pthread_mutex_lock(&Lock);
    for (unsigned long seen = Changes; !client->stopped; )
    {
        if (seen != Changes)
        {
            seen = Changes;
            pthread_mutex_unlock(&Lock);
            callback(NULL);
            pthread_mutex_lock(&Lock);
            continue;
        }
        pthread_cond_wait(&Changed, &Lock);
    }
    pthread_mutex_unlock(&Lock);
    return 0;
}

int64_t HPDRpcClientStopCallback(struct Client *client)
{
    pthread_mutex_lock(&Lock);
    client->stopped = 1;
    pthread_cond_broadcast(&Changed);
    pthread_mutex_unlock(&Lock);
    return 0;
}

// The client's memory is kept: a callback thread may still be on its way into its start-callback call.
int64_t HPDRpcClientClose(struct Client *client)
{
    return HPDRpcClientStopCallback(client);
}

int64_t GetHPDVersion(struct Client *client, uint32_t *version)
{
    unsigned long long values[Count];
    Load(values);
    *version = (uint32_t)values[Version];
    return 0;
}

int64_t GetHPDCapability(struct Client *client, uint64_t *capability)
{
    unsigned long long values[Count];
    Load(values);
    *capability = values[Capability];
    return 0;
}

int64_t GetHPDAllSettingV2(struct Client *client, uint32_t *capacity, uint32_t *sensorType, uint32_t *approachEnabled,
    uint32_t *approachDistance, uint32_t *approachAutoAdjust, uint32_t *leaveEnabled, uint32_t *leaveWaitTime,
    uint32_t *cameraAssist, uint32_t *leaveDistance, uint32_t *leaveAutoAdjust, uint32_t *videoAutoPause,
    uint32_t *faceIdRegistered, uint32_t *yogaMode)
{
    unsigned long long values[Count];
    uint32_t *outs[] = { capacity, sensorType, approachEnabled, approachDistance, approachAutoAdjust, leaveEnabled,
        leaveWaitTime, cameraAssist, leaveDistance, leaveAutoAdjust, videoAutoPause, faceIdRegistered, yogaMode };
    const int from[] = { Capacity, SensorType, ApproachEnabled, ApproachDistance, ApproachDistanceAutoAdjust,
        PresenceLeaveEnabled, PresenceLeaveWaitTime, PresenceLeaveCameraAssist, PresenceLeaveDistance,
        PresenceLeaveDistanceAutoAdjust, VideoAutoPauseResumeEnabled, FaceIdRegistered, EnabledYogaMode };
    Load(values);
    for (int i = 0; i < 13; i++)
    {
        if (outs[i])
        {
            *outs[i] = (uint32_t)values[from[i]];
        }
    }
    return 0;
}

int64_t GetHPDAllSetting(struct Client *client, uint32_t *capacity, uint32_t *sensorType, uint32_t *approachEnabled,
    uint32_t *approachDistance, uint32_t *approachAutoAdjust, uint32_t *leaveEnabled, uint32_t *leaveWaitTime,
    uint32_t *cameraAssist, uint32_t *leaveDistance, uint32_t *leaveAutoAdjust, uint32_t *videoAutoPause,
    uint32_t *faceIdRegistered)
{
    return GetHPDAllSettingV2(client, capacity, sensorType, approachEnabled, approachDistance, approachAutoAdjust,
        leaveEnabled, leaveWaitTime, cameraAssist, leaveDistance, leaveAutoAdjust, videoAutoPause, faceIdRegistered, NULL);
}

// Reset: the approach, presence-leave and video-pause settings back to 0.
int64_t ResetHPDAllSetting(struct Client *client)
{
    return Set(ApproachEnabled, VideoAutoPauseResumeEnabled, 0);
}

int64_t SetHPDApproachEnabled(struct Client *client, uint32_t value) { return Set(ApproachEnabled, ApproachEnabled, value); }
int64_t SetHPDApproachDistance(struct Client *client, uint32_t value) { return Set(ApproachDistance, ApproachDistance, value); }
int64_t SetHPDApproachDistanceAutoAdjust(struct Client *client, uint32_t value) { return Set(ApproachDistanceAutoAdjust, ApproachDistanceAutoAdjust, value); }
int64_t SetHPDPresenceLeaveEnabled(struct Client *client, uint32_t value) { return Set(PresenceLeaveEnabled, PresenceLeaveEnabled, value); }
int64_t SetHPDPresenceLeaveWaitTime(struct Client *client, uint32_t value) { return Set(PresenceLeaveWaitTime, PresenceLeaveWaitTime, value); }
int64_t SetHPDPresenceLeaveCameraAssist(struct Client *client, uint32_t value) { return Set(PresenceLeaveCameraAssist, PresenceLeaveCameraAssist, value); }
int64_t SetHPDPresenceLeaveDistance(struct Client *client, uint32_t value) { return Set(PresenceLeaveDistance, PresenceLeaveDistance, value); }
int64_t SetHPDPresenceLeaveDistanceAutoAdjust(struct Client *client, uint32_t value) { return Set(PresenceLeaveDistanceAutoAdjust, PresenceLeaveDistanceAutoAdjust, value); }
int64_t SetHPDVideoAutoPauseResume(struct Client *client, uint32_t value) { return Set(VideoAutoPauseResumeEnabled, VideoAutoPauseResumeEnabled, value); }
int64_t SetHPDEnabledYogaModeV2(struct Client *client, uint32_t value) { return Set(EnabledYogaMode, EnabledYogaMode, value); }

int HandleRpcRequest(struct Client *client, const unsigned char *request, int length, void (*result)(const unsigned char *, int))
{
    char text[4096], command[64] = "", payload[1024] = "", response[2048];
    unsigned long long values[Count];
    snprintf(text, sizeof text, "%.*s", length, (const char *)request);
    const char *name = strstr(text, "\"Command\"");
    if (name)
    {
        sscanf(name + strlen("\"Command\""), " : \"%63[^\"]", command);
    }
    // The three statuses, or (Get-ExtendCapabilities) their "_Supported" capabilities, which follow them in Names.
    int first = strcmp(command, "Get-HPDStatus") == 0 ? Leave_TurnOffDisplay_ExternalMonitor
        : strcmp(command, "Get-ExtendCapabilities") == 0 ? Leave_TurnOffDisplay_ExternalMonitor_Supported : -1;
    if (first < 0)
    {
        int written = snprintf(response, sizeof response, "{\"ErrorCode\":404,\"ErrorDesc\":\"%s is not supported\",\"Payload\":\"\"}", command);
        result((const unsigned char *)response, written);
        return 0;
    }
    Load(values);
    for (int i = 0; i < 3; i++)
    {
        size_t used = strlen(payload);
        snprintf(payload + used, sizeof payload - used, "%s\\\"%s\\\":\\\"%llu\\\"", i ? "," : "",
            Names[Leave_TurnOffDisplay_ExternalMonitor + i], values[first + i]);
    }
    int written = snprintf(response, sizeof response, "{\"ErrorCode\":0,\"ErrorDesc\":\"\",\"Payload\":\"{%s}\"}", payload);
    result((const unsigned char *)response, written);
    return 0;
}

// 042's AIO client: the callback comes with Initialize, and the settings travel in one structure each way.
int64_t AioHPDRpcClientInitialize(struct Client **client, UpdateCallback callback, void *callee)
{
    HPDRpcClientInitialize(client, callee);
    (*client)->callback = callback;
    return 0;
}

int64_t AioHPDRpcClientStartCallback(struct Client *client)
{
    return HPDRpcClientStartCallback(client, client->callback);
}

// 042's _HPD_GET_SETTINGS (bools are one byte).
struct AioSettings
{
    uint32_t Version, WakeCapability; uint8_t WakeCapable; uint32_t WakeApplicable; uint8_t WakeEnabled;
    uint32_t WakeDistanceOptions[3], WakeDistance; uint8_t WakeDistanceAutoAdjust; uint32_t WakeReserved[3];
    uint32_t LeaveCapability; uint8_t LeaveCapable; uint32_t LeaveApplicable; uint8_t LeaveEnabled;
    uint32_t LeaveDistanceOptions[3], LeaveDistance, LeaveDistanceAutoAdjust, LeaveTimeoutOptions[3], LeaveTimeout,
        LeaveAction, LeaveReserved[3];
    uint32_t PrivacyGuardCapability; uint8_t PrivacyGuardCapable; uint32_t PrivacyGuardApplicable;
    uint8_t PrivacyGuardEnabled; uint32_t PrivacyGuardDistanceOptions[3], PrivacyGuardDistance, PrivacyGuardAction,
        PrivacyGuardReserved[3];
    uint32_t OthersCapability; uint8_t OthersFaceIdRegistered; uint32_t OthersReserved[3];
};

int64_t GetHPDSettings(struct Client *client, struct AioSettings *settings)
{
    unsigned long long values[Count];
    Load(values);
    memset(settings, 0, sizeof *settings);
    settings->Version = (uint32_t)values[Version];
    settings->WakeCapability = (uint32_t)values[WakeCapability];
    settings->WakeCapable = settings->LeaveCapable = settings->PrivacyGuardCapable = values[Capacity] != 0;
    settings->WakeEnabled = values[ApproachEnabled] != 0;
    settings->WakeDistance = (uint32_t)values[ApproachDistance];
    settings->WakeDistanceAutoAdjust = values[ApproachDistanceAutoAdjust] != 0;
    settings->LeaveCapability = (uint32_t)values[LeaveCapability];
    settings->LeaveEnabled = values[PresenceLeaveEnabled] != 0;
    settings->LeaveDistance = (uint32_t)values[PresenceLeaveDistance];
    settings->LeaveDistanceAutoAdjust = (uint32_t)values[PresenceLeaveDistanceAutoAdjust];
    settings->LeaveTimeout = (uint32_t)values[PresenceLeaveWaitTime];
    settings->LeaveAction = (uint32_t)values[LeaveAction];
    settings->PrivacyGuardCapability = (uint32_t)values[PrivacyGuardCapability];
    settings->PrivacyGuardEnabled = values[PrivacyGuardEnabled] != 0;
    settings->PrivacyGuardDistance = (uint32_t)values[PrivacyGuardDistance];
    settings->PrivacyGuardAction = (uint32_t)values[PrivacyGuardAction];
    settings->OthersCapability = (uint32_t)values[OthersCapability];
    settings->OthersFaceIdRegistered = values[FaceIdRegistered] != 0;
    return 0;
}

// 042's _HPD_SET_SETTING: the flag names the value (042's _HPD_SET_SETTING_FLAG order); reserved flags change nothing.
struct AioSetting { uint32_t Version; int32_t Flag; uint32_t Value; };

int64_t SetHPDSetting(struct Client *client, struct AioSetting setting)
{
    static const int Targets[] = { ApproachEnabled, ApproachDistance, ApproachDistanceAutoAdjust, -1, -1, -1, -1,
        PresenceLeaveEnabled, PresenceLeaveDistance, PresenceLeaveDistanceAutoAdjust, PresenceLeaveWaitTime, LeaveAction,
        -1, -1, -1, -1, PrivacyGuardEnabled, PrivacyGuardDistance, PrivacyGuardAction };
    switch (setting.Flag)
    {
    case 3: return Set(ApproachEnabled, ApproachDistanceAutoAdjust, 0);
    case 12: return Set(PresenceLeaveEnabled, LeaveAction, 0);
    case 19: return Set(PrivacyGuardEnabled, PrivacyGuardAction, 0);
    case 26: return Set(ApproachEnabled, PrivacyGuardAction, 0);
    }
    int target = setting.Flag >= 0 && setting.Flag < 19 ? Targets[setting.Flag] : -1;
    return target < 0 ? 0 : Set(target, target, setting.Value);
}
