/*
 * Base Zenject installer whose helpers let subclasses bind a type to itself and all its interfaces
 * as an eagerly created singleton, and bind audio and encryption this way.
 */
using FGAudio.Zenject;
using UnityEngine;
using Zenject;

public abstract class AbstractDependencyInstaller : MonoInstaller {
    protected void bindSingle<S> () where S : class
    {
        Container.BindAllInterfacesAndSelf<S> ().To<S> ().AsSingle ().NonLazy ();
    }
 
    public DefaultAudioLoader Loader;

    protected void bindAudio(){
        // The loader comes from the inspector field and is bound before AudioService so it can be
        // injected.
        Container.Bind<AudioLoader>().FromInstance(Loader);
        bindSingle<AudioService> ();
    }

    protected void bindEncryptor () {
        this.bindSingle<EncryptorImpl> ();
    }
}
