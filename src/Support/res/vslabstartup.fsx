// VSLab's start-up in F# Interactive: the add-in defines ___VS_PID, then #uses this script.
#light
#I __SOURCE_DIRECTORY__
#r "VSLab.dll"
VSLab.Environment.VSProcessId <- ___VS_PID
VSLab.Packages.LoadPackages()
open VSLab
