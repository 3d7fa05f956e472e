// The phone's part, no more: hand the app and its resource ids to the stand-in device, which creates the
// [Application], calls OnCreate and starts the launcher activity; then the device reads commands from standard input.
using System;
using Android.App;
using ValtaNex.Droid;

Device.Start(typeof(Resource).Assembly, typeof(Resource));
Device.Run(Console.In, Console.IsInputRedirected);
