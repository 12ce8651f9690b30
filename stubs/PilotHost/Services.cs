// Stand-ins for the Pilot client's services that a plug-in imports, for PilotHost: client info,
// dialogs that print balloons and select nothing, events, personal settings in one store, and a
// licence manager that always refuses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ascon.Pilot.SDK;

namespace PilotHost
{
    public class ClientInfo : IClientInfo
    {
        private readonly ClientType _clientType;

        public ClientInfo(ClientType clientType) => _clientType = clientType;

        public ClientType GetClientType() => _clientType;
    }

    public class DialogService : IPilotDialogService
    {
        public List<string> Balloons { get; } = new List<string>();

        public void ShowBalloon(string title, string text, PilotBalloonIcon icon)
        {
            Balloons.Add($"{title}: {text}");
            Console.WriteLine($"[{icon}] {title}: {text}");
        }

        public IPilotDialogOptions NewOptions() => new DialogOptions();

        /// <summary>No user is there to pick a document.</summary>
        public IEnumerable<IDataObject> ShowDocumentsSelectorDialog(IPilotDialogOptions options) => Enumerable.Empty<IDataObject>();

        private class DialogOptions : IPilotDialogOptions
        {
            public IPilotDialogOptions WithAllowMultiSelect(bool allowMultiSelect) => this;

            public IPilotDialogOptions WithCaption(string caption) => this;

            public IPilotDialogOptions WithOkButtonCaption(string caption) => this;
        }
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly List<object> _subscribers = new List<object>();

        public void Subscribe(object subscriber) => _subscribers.Add(subscriber);

        public void Unsubscribe(object subscriber) => _subscribers.Remove(subscriber);

        /// <summary>Hands the message to each subscriber that handles its type.</summary>
        public void Publish<T>(T message)
        {
            foreach (var handler in _subscribers.OfType<IHandle<T>>().ToList())
            {
                handler.Handle(message);
            }
        }
    }

    /// <summary>The user's settings, one value per key, in one store.</summary>
    public class PersonalSettings : IPersonalSettings
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly Subject<KeyValuePair<string, string>> _changes = new Subject<KeyValuePair<string, string>>();

        public IObservable<KeyValuePair<string, string>> SubscribeSetting(string key)
            => _changes.Where(change => change.Key == key).StartWith(new KeyValuePair<string, string>(key, Get(key)));

        public ISettingValueProvider Provider(string key) => new ValueProvider(this, key);

        private string Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        private class ValueProvider : ISettingValueProvider
        {
            private readonly PersonalSettings _settings;
            private readonly string _key;

            public ValueProvider(PersonalSettings settings, string key)
            {
                _settings = settings;
                _key = key;
            }

            public string GetValue() => _settings.Get(_key);

            public void SetValue(string value)
            {
                _settings._values[_key] = value;
                _settings._changes.OnNext(new KeyValuePair<string, string>(_key, value));
            }
        }
    }

    /// <summary>Grants no seat and has no licence to describe.</summary>
    public class RefusingLicenseManager : ILicenseManager
    {
        public List<int> Consumed { get; } = new List<int>();

        public List<int> Released { get; } = new List<int>();

        public IObservable<bool> Consume(int productId)
        {
            Consumed.Add(productId);
            return Observable.Return(false);
        }

        public void Release(int productId) => Released.Add(productId);

        public IObservable<ILicenseInfo> LoadLicenseInfo(int productId)
            => Observable.Throw<ILicenseInfo>(new InvalidOperationException("Нет лицензии"));
    }

    public class FileProvider : IFileProvider
    {
    }

    public class AttributeFormatParser : IAttributeFormatParser
    {
    }
}
