# Stand-in for the AudioDeviceCmdlets module, which drives the machine's audio devices on Windows.
# Only the two cmdlets that WindowsAudioDevice calls are here. The devices come from devices.psd1
# beside this file; the current default of each device type is kept in a state file in the temp
# folder, so a run leaves the repository clean.

$stateFile = Join-Path ([IO.Path]::GetTempPath()) 'AudioDeviceCmdlets-defaults.csv'

function Get-AudioDevice {
    param([switch]$List)
    $defaults = if (Test-Path $stateFile) { @(Import-Csv $stateFile) } else { @() }
    $index = 0
    foreach ($device in (Import-PowerShellDataFile (Join-Path $PSScriptRoot 'devices.psd1')).Devices) {
        $index++
        $saved = $defaults | Where-Object Type -eq $device.Type
        [pscustomobject][ordered]@{
            Index                = $index
            Default              = if ($saved) { $saved.ID -eq $device.ID } else { $device.Default }
            DefaultCommunication = $device.DefaultCommunication
            Type                 = $device.Type
            Name                 = $device.Name
            ID                   = $device.ID
            Device               = $device.Device
        }
    }
}

function Set-AudioDevice {
    param([string]$ID)
    $devices = @(Get-AudioDevice -List)
    $device = $devices | Where-Object ID -eq $ID
    if (-not $device) { throw "No audio device has the ID $ID." }
    $defaults = @($devices | Where-Object { $_.Default -and $_.Type -ne $device.Type } | Select-Object Type, ID)
    $defaults += [pscustomobject]@{ Type = $device.Type; ID = $device.ID }
    $defaults | Export-Csv $stateFile -NoTypeInformation
    $device.Default = $true
    $device
}

Export-ModuleMember -Function Get-AudioDevice, Set-AudioDevice
