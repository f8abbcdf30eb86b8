/*
 * Reads people from PESSOA, joined with PESSOAFISICA and PESSOAJURIDICA, and returns each as a
 * Pessoas with one CPFCNPJ column. It derives an 'F' or 'J' code from NATUREZA, where 1 gives 'F'
 * and any other value gives 'J'. The three queries choose which document to show in different
 * ways. Each method wraps database errors in a plain Exception that carries only the message.
 */
using Dapper;
using ObroLor.Backoffice.Business.Contracts;
using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLor.Backoffice.Data.Repository
{
    public class PessoaRepository : RepositorioBase, IPessoaRepository
    {
        public Pessoas Obter(int id)
        {
            using (var connection = ObterConexao())
            {
                try
                {
                    // CPFCNPJ follows NATUREZA: 1 gives the CPF and any other value gives the
                    // CNPJ. For example, a person with NATUREZA 2 and no PESSOAJURIDICA row gets a
                    // null CPFCNPJ. Returns null when the id is unknown.
                    string sql = "SELECT P.IDPESSOA, P.NOMEPESSOA AS NOMERSOCIAL, P.NATUREZA, CASE WHEN P.NATUREZA = 1 THEN 'F' ELSE 'J' END AS NATUREZADESC, CASE WHEN P.NATUREZA = 1 THEN F.CPF ELSE J.CNPJ END AS CPFCNPJ, J.NOMEFANTASIA FROM PESSOA P LEFT JOIN PESSOAJURIDICA J ON P.IDPESSOA = J.IDPESSOA LEFT JOIN PESSOAFISICA F ON P.IDPESSOA = F.IDPESSOA WHERE P.IDPESSOA = :idPessoa ORDER BY P.NOMEPESSOA ";
                    IEnumerable<Pessoas> pessoas = DapperInterceptor.Query<Pessoas>(connection, sql, new { idPessoa = id });
                    if (pessoas.Any()) return pessoas.First();
                    return null;
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        public IEnumerable<Pessoas> Obter()
        {
            using (var connection = ObterConexao())
            {
                try
                {
                    // Unlike the lookup by id, this query prefers a CNPJ whenever one exists. The
                    // WHERE keeps only people whose document matches a NATUREZA of 1 or 2 and who
                    // were registered on or after a fixed cut-off date.
                    string sql = "SELECT P.IDPESSOA, P.NOMEPESSOA AS NOMERSOCIAL, P.NATUREZA, CASE WHEN P.NATUREZA = 1 THEN 'F' ELSE 'J' END AS NATUREZADESC, CASE WHEN J.CNPJ IS NOT NULL THEN J.CNPJ ELSE F.CPF END AS CPFCNPJ, J.NOMEFANTASIA FROM PESSOA P LEFT JOIN PESSOAFISICA F ON P.IDPESSOA = F.IDPESSOA LEFT JOIN PESSOAJURIDICA J ON P.IDPESSOA = J.IDPESSOA WHERE ((P.NATUREZA = 1 AND F.CPF IS NOT NULL) OR (P.NATUREZA = 2 AND J.CNPJ IS NOT NULL)) AND (P.DATAREGISTRO >= TO_DATE('01/06/2020', 'DD/MM/YYYY')) ORDER BY P.NOMEPESSOA ";
                    return DapperInterceptor.Query<Pessoas>(connection, sql, null);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        public IEnumerable<Pessoas> Obter(PessoaNatureza natureza)
        {
            using (var connection = ObterConexao())
            {
                try
                {
                    string sql;
                    // Any value other than Fisica falls to the legal-person query. The inner joins
                    // drop people who lack the matching detail row.
                    if (natureza == PessoaNatureza.Fisica)
                    {
                        sql = "SELECT P.IDPESSOA, P.NOMEPESSOA AS NOMERSOCIAL, P.NATUREZA, 'F' AS NATUREZADESC, F.CPF AS CPFCNPJ, NULL AS NOMEFANTASIA FROM PESSOA P INNER JOIN PESSOAFISICA F ON P.IDPESSOA = F.IDPESSOA WHERE P.NATUREZA = 1 ORDER BY P.NOMEPESSOA ";
                    }
                    else
                    {
                        sql = "SELECT P.IDPESSOA, P.NOMEPESSOA AS NOMERSOCIAL, P.NATUREZA, 'J' AS NATUREZADESC, J.CNPJ AS CPFCNPJ, J.NOMEFANTASIA FROM PESSOA P INNER JOIN PESSOAJURIDICA J ON P.IDPESSOA = J.IDPESSOA WHERE P.NATUREZA = 2 ORDER BY P.NOMEPESSOA ";
                    }

                    return DapperInterceptor.Query<Pessoas>(connection, sql, null);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }
    }
}
