// The start: a console example that does the wizard host's part, so that both pages can be used from a terminal.
// Arguments: the bundle id, then that bundle's resources as ControlId=text.
// Standard input, a line at a time: Page ACTION [view state JSON], Page being Setting1 or Setting2.
using GenericSetup.Container;
using GenericSetup.EventHandlers;
using GenericSetup.EventHandlers.Models;
using GenericSetup.Utility;
using GenericSetup.Wrappers.Sciter;
using System;
using System.Collections.Generic;
using System.Linq;

WizardConfig.BundleId = args[0];
foreach (var resource in args.Skip(1))
{
    var pair = resource.Split('=', 2);
    WizardConfig.BundleResources[pair[0]] = pair[1];
}

var handlers = new Dictionary<string, BaseEventHandler>();
string line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Split(' ', 3);
    if (!handlers.TryGetValue(parts[0], out var handler))
    {
        handler = (BaseEventHandler)Activator.CreateInstance("galveFen", $"galveFen.EventHandlers.{parts[0]}EventHandler").Unwrap();
        handlers[parts[0]] = handler;
    }

    handler.Run(new SenderArgs { Action = parts[1] }, parts.Length > 2 ? parts[2] : null, new SciterValue(answer => Console.WriteLine(answer)));
    Console.WriteLine(CarrierService.CarrierConfiguration.RuntimeInstallCommandLine);
}
