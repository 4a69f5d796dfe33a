/*
 * Opens the Android share chooser for one or more files, attaching the subject and message text
 * and each path as a file URI. A single path is sent with ActionSend and one stream extra, while
 * several paths use ActionSendMultiple with a parcelable list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.IO;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelriVik.Droid
{
    public class ShareClass : Activity, IShare
    {
        public void Share(string subject, string message, string[] MyFilePaths)
        {
            
                StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());
                var intent = new Intent(MyFilePaths.Length > 1 ? Intent.ActionSendMultiple : Intent.ActionSend);
                
                intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraText, message);
            intent.PutExtra(Intent.ExtraAllowMultiple, true);
            intent.SetType("text/plain");
            
            
            
            var uris = new List<IParcelable>();
                for (var i = 0; i < MyFilePaths.Length; i++)
                {
                    var file = new Java.IO.File(MyFilePaths[i]);
                uris.Add(Android.Net.Uri.FromFile(file));
                    
                }

                if (MyFilePaths.Length > 1)
                    intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
                else
                    intent.PutExtra(Intent.ExtraStream, uris[0]);
                

                intent.AddFlags(ActivityFlags.NewTask);
                Xamarin.Forms.Forms.Context.StartActivity(Intent.CreateChooser(intent,subject));
                
        }
    }
}
