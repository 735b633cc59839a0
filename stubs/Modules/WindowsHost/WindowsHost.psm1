<#
 Stand-in for the Windows host behind PowerShell's Get-CimInstance (Win32_PnPEntity and
 Win32_PnPSignedDriver), Get-AuthenticodeSignature and Checkpoint-Computer. They read and change the
 machine folder that DRIVERFORGE_MACHINE names: machine.json holds SystemProtection, the CIM classes
 whose provider fails (FailingProviders) and the Devices in Win32_PnPEntity's names, each with its
 Driver in Win32_PnPSignedDriver's (ConvertFrom-Json reads an ISO DriverDate as the DateTime that CIM
 gives); DriverStore/ holds one folder a published oemN.inf package.
 pnputil.exe reads and saves the machine through Read-Machine and Save-Machine.
#>
function Read-Machine { Get-Content -Raw (Join-Path $env:DRIVERFORGE_MACHINE machine.json) | ConvertFrom-Json }
function Save-Machine($machine) { $machine | ConvertTo-Json -Depth 6 | Set-Content (Join-Path $env:DRIVERFORGE_MACHINE machine.json) }
function Get-CimInstance([Parameter(Position = 0)][string]$ClassName) {
  $machine = Read-Machine
  if ($ClassName -notin 'Win32_PnPEntity', 'Win32_PnPSignedDriver' -or $machine.FailingProviders -contains $ClassName) { throw "Provider load failure: $ClassName" }
  foreach ($device in $machine.Devices) {
    if ($ClassName -eq 'Win32_PnPEntity') { $device | Select-Object * -ExcludeProperty Driver | Add-Member -PassThru Status $(if ($device.ConfigManagerErrorCode) { 'Error' } else { 'OK' }) }
    elseif ($device.Driver) { $device.Driver | Select-Object *, @{ n = 'DeviceName'; e = { $device.Name } }, @{ n = 'DeviceClass'; e = { $device.PNPClass } }, @{ n = 'Manufacturer'; e = { $device.Manufacturer } }, @{ n = 'DeviceID'; e = { $device.DeviceID } } }
  }
}
# The signature is the one the machine records for the driver that owns the file.
function Get-AuthenticodeSignature([string]$LiteralPath) {
  $path = (Resolve-Path -LiteralPath $LiteralPath).Path
  $driver = (Read-Machine).Devices.Driver | Where-Object { $path -in $_.DriverName, $_.DriverPath } | Select-Object -First 1
  [pscustomobject]@{ Path = $path; Status = $(if ($driver.IsSigned) { 'Valid' } else { 'NotSigned' }); SignerCertificate = $(if ($driver.IsSigned) { [pscustomobject]@{ Subject = "CN=$($driver.Signer)" } }) }
}
function Checkpoint-Computer {
  [CmdletBinding()] param([string]$Description, [string]$RestorePointType)
  if (-not (Read-Machine).SystemProtection) { Write-Error 'System Protection is turned off, so no restore point can be created.'; return }
  Add-Content (Join-Path $env:DRIVERFORGE_MACHINE restore-points.log) "$(Get-Date -Format o)`t$RestorePointType`t$Description"
}
