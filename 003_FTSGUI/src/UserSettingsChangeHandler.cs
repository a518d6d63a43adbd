/*
 * Callback for a settings change; it receives a SoftwareSettings value named oldSettings.
 */
using global::System;


public delegate void UserSettingsChangeHandler(global::RalleLin.SoftwareSettings oldSettings);
