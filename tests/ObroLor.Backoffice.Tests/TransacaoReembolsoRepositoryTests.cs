/*
 * Checks the refund path. TransacaoRepository.Reembolsada sets and clears the refunded flag, and
 * Cancelar moves a sale to situação 2, shown as "Erro". A TransacoesReembolso row then links a
 * refunding sale to the original, and the report's reembolso filter splits the two.
 */
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System.Collections.Generic;
using Xunit;

namespace ObroLor.Backoffice.Tests
{
    public class TransacaoReembolsoRepositoryTests
    {
        [Fact]
        public void MarcaReembolsadaCancelaERegistraReembolso()
        {
            TransacaoRepository repositorio = new TransacaoRepository();
            decimal original = Vendas.Quiosque().Transacao_Id, estorno = Vendas.Quiosque().Transacao_Id;

            repositorio.Reembolsada(original, true);
            Assert.Equal(1, repositorio.Obter(original).Reembolsado);
            repositorio.Reembolsada(original, false);
            Assert.Equal(0, repositorio.Obter(original).Reembolsado);

            repositorio.Cancelar(original, "Cliente desistiu");
            TransacoesCT cancelada = repositorio.Obter(original);
            Assert.Equal(new object[] { 2, "Erro" }, new object[] { cancelada.Situacao, cancelada.SituacaoDesc });

            new TransacaoReembolsoRepository().Incluir(new TransacoesReembolso { Transacao_Reembolsada_Id = original, Transacao_Id = estorno, DataHora = Vendas.Dia, Usuario_Id = 1 });
            List<TransacoesCT> com = Vendas.Relatorio(reembolso: 1), sem = Vendas.Relatorio(reembolso: 0);
            // reembolso 1 lists the refunding sale but not the original; reembolso 0 lists the
            // original, although it is cancelled, and not the refunding sale.
            Assert.True(com.Tem(1, estorno) && !com.Tem(1, original) && sem.Tem(1, original) && !sem.Tem(1, estorno));
            Assert.Equal(1, com.Linha(1, estorno).Reembolso);
        }
    }
}
