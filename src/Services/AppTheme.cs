/*
 * Lists the theme choices: light, dark, or following the system.
 */
using System.Windows;
using Newtonsoft.Json;

namespace PasswordManager.Services;

public enum AppTheme
{
    Light,
    Dark,
    System
}
