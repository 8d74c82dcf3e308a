# Stand-in for the Exchange 2010 Management Shell snap-in Microsoft.Exchange.Management.PowerShell.E2010,
# which can't be had off an Exchange server. It is an empty module: the build copies it into the
# Modules folder beside the program, where RunspaceConfiguration.AddPSSnapIn loads it by name.
